/*
 * Declares an empty class with no fields or members.
 */
namespace TransportEntities
{
    public class tickets
    {
    }
}
