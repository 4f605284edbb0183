namespace TransportEntities
{
    /// <summary>
    /// Possible states of user in the system.
    /// </summary>
    public enum UserState
    {
        /// <summary>
        /// User is active in the system
        /// </summary>
        Active,

        /// <summary>
        /// User has been dismissed/fired and is no longer working for us
        /// </summary>
        Dismissed,

        /// <summary>
        /// User is out on holiday
        /// </summary>
        Holiday,

        /// <summary>
        /// User is on leave
        /// </summary>
        Leave,

        /// <summary>
        /// A user defined state
        /// </summary>
        Userdefined,
    }
}
