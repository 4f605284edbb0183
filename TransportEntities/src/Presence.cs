namespace TransportEntities
{
    /// <summary>
    /// Defines presence states for drivers
    /// </summary>
    public enum Presence
    {
        /// <summary>
        /// Online is zero, so an unset value reads as Online rather than Offline.
        /// </summary>
        Online,
        Offline
    }
}
