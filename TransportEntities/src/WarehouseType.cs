/*
 * Warehouse kinds; External is set to 4, leaving value 3 unnamed.
 */
namespace TransportEntities
{
    public enum WarehouseType
    {
        Unknown,
        Normal,
        Box,
        External = 4
    }
}
