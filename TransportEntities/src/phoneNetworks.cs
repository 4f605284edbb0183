/*
 * Hashtable preloaded with the integer codes 0 to 5, each mapped to a mobile network name, with 0
 * meaning Unknown.
 */
namespace TransportEntities
{
    public class phoneNetworks : System.Collections.Hashtable
    {
        public phoneNetworks()
        {
            Add(5, "O2");
            Add(4, "3MOBILE");
            Add(3, "ORANGE");
            Add(2, "VODAFONE");
            Add(1, "TMOBILE");
            Add(0, "Unknown");


        }
    }
}
