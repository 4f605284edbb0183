/*
 * Warehouse task states numbered zero to five; NotAssigned is the default.
 */
namespace TransportEntities
{
    public enum WarehouseTaskState
    {
        NotAssigned,
        Assigned,
        Regected,
        Accepted,
        Delayed,
        Complete
    };
}
