namespace TransportEntities
{
    /// <summary>
    /// The state of vehicle in the system (cannot access website of admin area)
    /// </summary>
    public enum VehicleState{
        /// <summary>
        /// Unknown is zero, so a default VehicleState is Unknown rather than Active.
        /// </summary>
        Unknown, // only used internally when not sure what state the vehicle should be in!
        Active,
        InActive,
        WebQuote
    }
}
