/*
 * Plain holder for one stock type's start, in, out and end counts and its start and end item
 * lists. Counts start at 0 and the lists start empty.
 */
namespace TransportEntities
{
    public class stockCount
    {
        lookup stockType;
        int inCount = 0;
        int outCount = 0;

        /// <summary>
        /// Both item lists are created per instance, so each count has lists of its own.
        /// </summary>
        public stockItems Startitems = new stockItems();
        public stockItems Enditems = new stockItems();

        int startCount = 0;
        public int StartCount
        {
            get { return startCount; }
            set { startCount = value;}
        }
        int endCount = 0;

        string description;

        public stockCount()
        {
        }

        public int InCount
        {
            get { return inCount; }
            set { inCount = value; }
        }

        public int OutCount
        {
            get { return outCount; }
            set { outCount = value; }
        }

        public int EndCount
        {
            get { return endCount; }
            set { endCount = value; }
        }

        public lookup StockType
        {
            set { stockType = value; }
            get { return stockType; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Excluded from XML serialisation. Reading it requires StockType to be set, because it
        /// dereferences stockType, and assignments to it are discarded.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string StockTypeString
        {
            get { return stockType.Name; }
            set { }
        }
    }

}
