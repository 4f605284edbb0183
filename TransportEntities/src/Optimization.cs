namespace TransportEntities
{
    /// <summary>
    /// Values are implicit from zero; appending new members keeps existing numbers stable.
    /// </summary>
    public enum jobSummaryDisplayType
    {
        Firstleg,
        UnRouted,
        ClientSite,
        Selected
    }

    /// <summary>
    /// Values are explicit, so reordering members does not change their stored numbers.
    /// </summary>
    public enum StockCountType{
        stock_type =0,
        client_number = 1,
        description = 2
    }

    /// <summary>
    /// Defines the routing fitness to use when carrying out optimizations
    /// </summary>
    public enum RouteType
    {
        Quickest,
        Shortest
    }

    /// <summary>
    /// Normal is zero, so a default or unset field means ordinary rounding.
    /// </summary>
    public enum RoundingType
    {
        Normal,
        Up,
        Down
    }
}
