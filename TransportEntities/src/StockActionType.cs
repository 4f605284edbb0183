/*
 * Stock action kinds, each a distinct power-of-two bit so actions can combine.
 */
using System;

namespace TransportEntities
{
    [Flags]
    public enum StockActionType
    {
        /// <summary>
        /// Example: Delivery | Install gives 5.
        /// </summary>
        Delivery = 1,
        Collection = 2,
        Install = 4,
        Repair = 8,
        Remove = 16,
        MoveLocation = 32,
        DriverStock=64,
        Retrieve = 128,
        CollectAtSite = 256,
        CollectAtAirport = 512,
        Created = 1024
    }
}
