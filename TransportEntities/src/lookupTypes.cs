using System;
using TransportEntities;

namespace TransportEntities
{
    /// <summary>
    /// Lookup types available
    /// </summary>
    [Flags]
    public enum lookupTypes
    {
        /// <summary>
        /// Payment and Credit Types select-able for a client on job creation or dashboard for "on account" drops
        /// </summary>
        Client_Payments_and_Credit = 1, 

        /// <summary>
        /// Stock Types select-able for a client on job creation,
        /// On Asset's and Recurring Jobs
        /// </summary>
        Stock_Types = 2,

        /// <summary>
        /// Driver deductions/charges available on Driver's profile
        /// </summary>
        Driver_Deductions = 4,

        /// <summary>
        /// Phone Network types available on profile
        /// </summary>
        Phone_Networks = 8,

        /// <summary>
        /// Driver costs avaialble on Driver's profile
        /// </summary>
        Driver_Costs = 0x10,

        /// <summary>
        /// Client charges available on Client's profile
        /// </summary>
        Client_Charges = 0x20,

        /// <summary>
        /// Vehicle costs available on Vehicles tab (on Driver's profile
        /// </summary>
        Vehicle_Costs = 0x40,

        /// <summary>
        /// Job categories available when editing job's details
        /// </summary>
        Delivery_Category = 0x80,

        /// <summary>
        /// Business regions available from Business tab
        /// </summary>
        Regions = 0x100,

        /// <summary>
        /// Zones available on warehouses drop down when editing a jobs details
        /// </summary>
        Warehouse_Zone = 0x200,

        /// <summary>
        /// Zones available on zone drop down in Planner
        /// </summary>
        Route_Zone = 0x400,

        /// <summary>
        /// Service delivery types for job categories
        /// </summary>
        Delivery_Service = 0x800,

        Depature = 0x1000,

        DimensonUnit = 0x2000
    }
}
