/*
 * Tallies stock items into stockCount rows, one row per client number, item description or stock
 * type, as chosen by StockCountType. The constructor first seeds the rows through a populate
 * method. It then walks the start and/or end item lists, finds each item's row with
 * GetByDescription or GetByType, and adds to that row's counters and item lists. Only Delivery
 * items raise start or end counts, and an item is counted only when its list holds no newer entry
 * for it, so each tracked item counts once at its latest state.
 */
using System;
using System.Collections.Generic;

namespace TransportEntities
{
    public class stockCountCollection : System.Collections.ArrayList
    {
        public stockCountCollection()
        {
            
        }
        /// <summary>
        /// In the client_number and stock_type modes, a delivered start item also counts toward
        /// EndCount unless the end list holds a Collection with the same Id, meaning stock carried
        /// over and not collected. The description mode builds its rows from the end list alone and
        /// ignores startitems.
        /// </summary>
        public stockCountCollection(stockItems startitems, stockItems enditems,StockCountType t)
            :base()
        {
            stockItem item;
            stockCount count;

            switch (t)
            {
                case StockCountType.client_number:
                    populateClientNumbers(startitems);
                    foreach (object o in startitems)
                    {
                        item = (stockItem)o;
                        // populateClientNumbers has just added a row for every client number in
                        // startitems, so a row is found for each item here.
                        count = GetByDescription(item.ClientNumber);

                        if (item.Action == StockActionType.Delivery)
                        {
                            if (!startitems.HasNewer(item) && count != null)
                            {
                                count.Startitems.Add(item);
                                count.StartCount += 1;

                                if (enditems.GetByStockActionType(StockActionType.Collection).GetByID(item.Id) == null)
                                {
                                    count.EndCount += 1;
                                }
                            }
                        }
                    }
                    break;
                case StockCountType.description:
                    populateItemDescriptions(enditems);
                    foreach (object o in enditems)
                    {
                        item = (stockItem)o;
                        count = GetByDescription(item.Description);

                        if (item.Action == StockActionType.Delivery)
                        {
                                // Only end items with no newer entry add to EndCount, but Enditems
                                // receives every delivery, superseded or not.
                                if (!enditems.HasNewer(item))
                                    count.EndCount += 1;


                                count.Enditems.Add(item);
                        }
                    }
                    break;
                case StockCountType.stock_type:
                    populateTypes();
                    foreach (object o in startitems)
                    {
                        item = (stockItem)o;

                        count = this.GetByType(item.StockType);

                        if (item.Action == StockActionType.Delivery)
                        {

                            if (!startitems.HasNewer(item) && count != null)
                            {
                                count.Startitems.Add(item);
                                count.StartCount += 1;

                                if (enditems.GetByStockActionType(StockActionType.Collection).GetByID(item.Id) == null)
                                {
                                    count.EndCount += 1;
                                }
                            }
                        }
                    }

                    // Second pass over the end list. Deliveries count as in movements and
                    // collections as out movements for their type, and both go into Enditems.
                    // Collection items are also flagged inItem=false. Items whose type has no
                    // lookup row are skipped.
                    foreach (stockItem item1 in enditems)
                    {
                        count = GetByType(item1.StockType);

                        if (count != null)
                        {
                            if (item1.Action == StockActionType.Delivery)
                            {

                                if (!enditems.HasNewer(item1))
                                    count.EndCount += 1;
                                    
                                count.Enditems.Add(item1);
                                count.InCount += 1;
                            }
                            else if (item1.Action == StockActionType.Collection)
                            {
                                count.OutCount += 1;
                                count.Enditems.Add(item1);
                                 item1.inItem=false;
                            }
                        }
                    }

                    break;
            }
        }

        public void populateTypes()
        {
            stockCount count;
            foreach (lookup l in TransportEntities.cache.Lookups.GetLookupTypeValues(lookupTypes.Stock_Types))
            {
                count = new stockCount();
                count.StockType = l;
                count.Description = l.Name;
                Add(count);
            }
        }
        public void populateClientNumbers(stockItems startitems)
        {
            stockCount count;
            foreach (stockItem item in startitems)
            {
                if (GetByDescription(item.ClientNumber) == null)
                {
                    count = new stockCount();
                    count.Description = item.ClientNumber;
                    Add(count);
                }
            }
            // StockCountDescriptionOrder sorts the rows by description without regard to case, so
            // "apple" comes before "Banana".
            Sort(0, this.Count, new StockCountDescriptionOrder());
        }
        public void populateItemDescriptions(stockItems items)
        {
            stockCount count;
            foreach (stockItem item in items)
            {
                if (GetByDescription(item.Description) == null)
                {
                    count = new stockCount();
                    count.Description = item.Description;
                    Add(count);
                }
            }
            Sort(0, this.Count, new StockCountDescriptionOrder());
        }
        /// <summary>
        /// Linear search by lookup Id that returns the first matching row, or null when none
        /// matches.
        /// </summary>
        public stockCount GetByType(lookup type)
        {
            foreach (stockCount i in this)
            {
                if (i.StockType.Id == type.Id)
                    return i;
            }
            return null;
        }
        /// <summary>
        /// Exact, case-sensitive string match where the first row wins, or null when none matches.
        /// The populate methods also rely on this to avoid adding duplicate rows.
        /// </summary>
        public stockCount GetByDescription(string s)
        {
            foreach (stockCount i in this)
            {
                if (i.Description == s)
                    return i;
            }
            return null;
        }

    }
    public class StockCountDescriptionOrder : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(object x, object y)
        {
            return (new System.Collections.CaseInsensitiveComparer()).Compare(((stockCount)x).Description, ((stockCount)y).Description);
        }
    }
}
