/*
 * Three system kinds; Unknown is value 2, not the default zero.
 */
namespace TransportEntities
{
    public enum SystemType
    {
        Logistics,
        Taxi,
        Unknown
    }
}
