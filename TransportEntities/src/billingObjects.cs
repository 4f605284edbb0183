/*
 * Holds bills, charges, an owner, job legs, job summaries and a billing mode together as public
 * fields; ShowOwner starts false.
 */
using System;

namespace TransportEntities
{
    [Serializable]
    public class billingObjects
    {
        public bills Bills;
        public charges Charges;
        public person Owner;
        public jobLegs Legs;
        public jobSummaries Jobs;
        public BillingMode mode;
        public bool ShowOwner = false;

    }
}
