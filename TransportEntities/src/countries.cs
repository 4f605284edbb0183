/*
 * Holds a fixed table of country names keyed by numeric strings, filled by the constructor, and
 * returns its pairs as a list sorted by name for display.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace TransportEntities
{
    public class countries : Dictionary<string, string>
    {
        public countries()
        {
            // The empty name under "-1" sorts before every real name, so GetItems always lists it
            // first.
            this.Add("-1", "");
            this.Add("0", "United Kingdom");
            this.Add("1", "Canada");
            this.Add("2", "France");
            this.Add("3", "Germany");
            this.Add("4", "Holland");
            this.Add("5", "India");
            this.Add("6", "Ireland");
            this.Add("7", "Italy");
            this.Add("8", "Russia");
            this.Add("9", "Poland");
            this.Add("10", "Spain");
            this.Add("11", "United States");
            this.Add("12", "China");
            this.Add("13", "Australia");
            this.Add("14", "New Zealand");
        }

        public List<KeyValuePair<string, string>> GetItems()
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.AddRange(this);
            // Sorting compares names, not keys, so "Australia" (key "13") comes before "Canada"
            // (key "1").
            list.Sort(
                delegate(KeyValuePair<string, string> kvp1, KeyValuePair<string, string> kvp2)
                {
                    return Comparer<string>.Default.Compare(kvp1.Value, kvp2.Value);
                });

            return list;
        }
    }
}
