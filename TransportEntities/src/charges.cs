/*
 * Holds charge records in an untyped list and answers billing questions about them. Charges come
 * in from DataTable rows, other lists or copies of a job. They are then tied to jobs, legs,
 * people, vehicles and bills, and filtered or summed. Most job and bill queries go through
 * NotDeleted, which builds a fresh list of the charges not flagged Deleted each time it is read,
 * while methods that loop over this directly also see deleted charges. The list travels as XML
 * text from ToXML, or as XmlSerializer bytes that are optionally gzipped.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using System.Xml;

namespace TransportEntities
{


    [Serializable]
    public class charges : ArrayList
    {
        private jobLeg leg;
        private vehicle vehicle;
        private person person;

        public charges() : base() { }

        public charges(person p)
        {
            person = p;
            
        }

        public charges(vehicle vehicle)
        {
            this.vehicle = vehicle;
            
        }

        public charges(jobLeg leg)
        {
            this.leg = leg;
        }

        public charges(ArrayList arrayList, vehicle vehicle)
        {
            this.vehicle = vehicle;
            foreach (charge c in arrayList)
            {
                base.Add(c);
            }
        }

        public charges(ArrayList arrayList)
        {
            foreach (charge c in arrayList)
            {
                base.Add(c);
            }
        }


        public charges(DataTable dtCharges, vehicle vehicle)
        {
            this.vehicle = vehicle;
            foreach (DataRow dr in dtCharges.Rows)
            {
                base.Add(new charge(dr));
            }
        }

        /// <summary>
        /// Add returns the index of the new entry, which is used to stamp the person's Id on that
        /// charge, overriding any PersonID the row supplied.
        /// </summary>
        public charges(DataTable dtCharges, person person)
        {
            this.person = person;
            int position;
            foreach (DataRow dr in dtCharges.Rows)
            {
                position = base.Add(new charge(dr));
                (this[position] as charge).PersonID = person.Id;

            }
        }

        /// <summary>
        /// Each loaded charge is marked Clean, so Changed reports false until one of them is
        /// edited.
        /// </summary>
        public charges(DataTable dtCharges, jobLeg leg)
        {
            charge c;
            foreach (DataRow dr in dtCharges.Rows)
            {
                c = new charge(dr);
                c.SavedState = EntitySavedState.Clean;
                base.Add(c);
            }
        }

        /// <summary>
        /// Rebuilds each charge of the old job's legs as a new charge of the same type bound to the
        /// new job's Id, carrying over cost, description, person and vehicle; BillID and Deleted
        /// are not taken from the source charge.
        /// </summary>
        public void Copy(job oldJob, job newJob)
        {
            charge c;

            foreach (charge crg in oldJob.JobLegs.Charges)
            {
                c = new charge(crg.Type);

                c.Cost = crg.Cost;
                c.Description = crg.Description;
                

                c.JobID = newJob.Id;

                c.JobLegID = c.JobLegID;
                c.PersonID = crg.PersonID;
                c.VehicleID = crg.VehicleID;

                base.Add(c);
            }
        }

        /// <summary>
        /// Appends the result of each charge's Copy() rather than the shared instance.
        /// </summary>
        public void Copy(charges copyCharges)
        {
            foreach (charge crg in copyCharges)
                base.Add(crg.Copy());
        }

        /// <summary>
        /// Appends the same charge instances, so both lists share them and an edit made through one
        /// shows in the other.
        /// </summary>
        public void Add(charges c)
        {
            foreach (charge crg in c)
                base.Add(crg);
        }

        /// <summary>
        /// Puts every live charge of the job that has no bill yet onto the given bill; charges that
        /// already carry a BillID keep it. NotDeleted holds the same charge objects, so the
        /// assignment reaches this list.
        /// </summary>
        public void Bill(bill bill, jobSummary job)
        {
            foreach (charge crg in NotDeleted)
            {
                if (crg.JobID == job.JobID && crg.BillID == Guid.Empty) crg.BillID = bill.Id;
            }
        }

        /// <summary>
        /// True when no live charge of the job is still without a bill; a job with no live charges
        /// counts as paid.
        /// </summary>
        public bool JobIsPaid(Guid jobid)
        {
            foreach (charge crg in NotDeleted)
            {
                if (crg.JobID == jobid && crg.BillID == Guid.Empty) return false;
            }
            return true;
        }

        /// <summary>
        /// True as soon as one live charge on the leg has been billed.
        /// </summary>
        public bool JobLegContainsPayments(Guid joblegid)
        {
            foreach (charge crg in NotDeleted)
            {
                if (crg.JobLegID == joblegid && crg.BillID != Guid.Empty) return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the job queries, this scans deleted charges too, so a deleted unbilled charge
        /// still counts as unpaid.
        /// </summary>
        public bool ContainsUnpaid
        {
            get
            {
                foreach (charge c in this)
                {
                    if (c.BillID == Guid.Empty) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True when any charge of the lookup type, deleted or not, is on a bill.
        /// </summary>
        public bool ContainsBill(lookupTypes type)
        {
            foreach (charge c in this)
            {
                if (c.Type.Type == type && c.BillID != Guid.Empty) return true;
            }
            return false;
        }


        /// <summary>
        /// True if any charge, deleted ones included, is in a state other than Clean; an empty list
        /// gives false.
        /// </summary>
        [XmlIgnore]
        public bool Changed
        {
            get
            {
                foreach (charge crg in this)
                {
                    if (crg.SavedState != EntitySavedState.Clean)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Built fresh on each read, so every access is a full scan, and adding to the result does
        /// not add to this list.
        /// </summary>
        [XmlIgnore]
        public charges NotDeleted
        {
            get
            {
                charges charges = new charges();
                foreach (charge c in this)
                {
                    if (!c.Deleted)
                        charges.Add(c);
                }
                return charges;
            }
        }

        /// <summary>
        /// Walks from the end so that RemoveAt does not shift entries not yet visited. For a
        /// non-empty leg ID, matching charges are only flagged Deleted and stay in the list;
        /// passing Guid.Empty removes charges with an empty leg ID outright.
        /// </summary>
        public void DeleteLegCharges(Guid jobLegID)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                charge crg = this[i] as charge;
                if (crg.JobLegID == jobLegID)
                {
                    if (jobLegID != Guid.Empty)
                        crg.Deleted = true;
                    else
                        RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Flags every charge Deleted without removing any, so NotDeleted is then empty while Count
        /// is unchanged.
        /// </summary>
        public void DeleteCharges()
        {
            IEnumerator charges = GetEnumerator();
            while (charges.MoveNext())
            {
                (charges.Current as charge).Deleted = true;
            }
        }

        public override int Add(object value)
        {
            return base.Add(value);
        }

        /// <summary>
        /// Always binds the charge to the leg's job and leg. Only type codes CM and DM are priced
        /// by mileage. With a minimum-mileage entry for the job's vehicle type, the distance beyond
        /// its NumberCount is charged at the per-mile rate and the minimum's Cost is added.
        /// Example: distance 30, NumberCount 10, rate 2 and minimum cost 15 give 2 × 20 + 15 = 55.
        /// Other codes keep their existing Cost. Returns whether the final Cost is non-zero.
        /// </summary>
        public bool ApplyCost(charge crg, jobLeg jl, chargeTypes ct)
        {
            crg.JobID = jl.JobID;
            crg.JobLegID = jl.Id;            

            if (crg.Type.Code == "CM" || crg.Type.Code == "DM")
            {

                chargeType minMileage = ct.GetVehicleMinMileage(jl.Job.VehicleType);

                if (minMileage != null)
                {
                    decimal minDistance = jl.Distance - minMileage.NumberCount;

                    // Clamps at zero so a leg shorter than the minimum costs just the minimum,
                    // e.g. distance 5 gives 0 + 15 = 15.
                    minDistance = (minDistance < 0) ? 0 : minDistance;

                    crg.Cost = (ct.GetVehicleMileageCost(jl.Job.VehicleType) * minDistance) + minMileage.Cost;
                }
                else
                {
                    // Without a minimum entry the whole distance is charged at the rate, e.g. 30 ×
                    // 2 = 60.
                    crg.Cost = ct.GetVehicleMileageCost(jl.Job.VehicleType) * jl.Distance;
                }
            }
            return crg.Cost != 0;
        }

        /// <summary>
        /// Only code CT is priced, at the vehicle type's per-minute rate times the leg's Hours in
        /// minutes; 1.5 hours at 0.5 gives 90 × 0.5 = 45. Unlike ApplyCost, it does not set the job
        /// or leg IDs. Returns whether Cost is non-zero.
        /// </summary>
        public bool ApplyMinuteCost(charge crg, jobLeg jl, chargeTypes ct)
        {
            if (crg.Type.Code == "CT")
            {
                crg.Cost = ct.GetVehicleMinuteCost(jl.Job.VehicleType) * (jl.Hours * 60);
            }

            return crg.Cost != 0;
        }

        public charges(DataTable dtCharges)
        {
            foreach (DataRow dr in dtCharges.Rows)
            {
                base.Add(new charge(dr));
            }
        }

        /// <summary>
        /// Splits the type's name text on commas so that a combined value, whose ToString lists
        /// several names, is matched name by name. Each name is parsed case-insensitively and
        /// compared with every charge, deleted ones included. Results are grouped in the order the
        /// names appear.
        /// </summary>
        public charges GetTypeValues(lookupTypes lookupType)
        {
            charges retval = new charges();
            string[] chargeTypes = lookupType.ToString().Split(new char[1] { ',' });
            foreach (string s in chargeTypes)
            {
                foreach (charge c in this)
                {
                    if (c.Type.Type.Equals(Enum.Parse(typeof(lookupTypes), s,true)))
                    {
                        retval.Add(c);
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Returns the leg's charges, deleted ones included, as shared instances.
        /// </summary>
        public charges GetLegCharges(jobLeg jl)
        {
            charges retval = new charges();

            foreach (charge c in this)
            {
                if (c.JobLegID == jl.Id)
                {
                    retval.Add(c);
                }
            }

            return retval;
        }

        /// <summary>
        /// Only live charges are matched on PersonID.
        /// </summary>
        public charges GetByPersonId(Guid Id)
        {
            charges retval = new charges();
            foreach (charge c in NotDeleted)
            {
                if (c.PersonID == Id)
                {
                    retval.Add(c);
                }
            }
            return retval;
        }

        /// <summary>
        /// Assigns the person only to charges of the given lookup type; the others keep their
        /// PersonID.
        /// </summary>
        public void SetOwner(lookupTypes lookup, person person)
        {
            foreach (charge c in this)
            {
                if (c.Type.Type == lookup)
                {
                    c.PersonID = person.Id;                    
                }
            }
        }

        public void SetOwner(person person)
        {
            foreach (charge c in this)
            {
                c.PersonID = person.Id;
            }
        }

        public void SetVehicle(vehicle vehicle)
        {
            foreach (charge c in this)
            {
                c.VehicleID = vehicle.Id;
            }
        }

        /// <summary>
        /// Returns the first charge in list order with the code, deleted or not, or null when none
        /// matches.
        /// </summary>
        public charge GetTypeCodeValue(string code)
        {
            foreach (charge c in this)
            {
                if (c.Type.Code == code)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Works like GetTypeCodeValue, but the match must also be on the given leg.
        /// </summary>
        public charge GetByLegTypeCodeValue(string code, Guid legid)
        {
            foreach (charge c in this)
            {
                if (c.Type.Code == code && c.JobLegID == legid)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects all charges with the code, deleted ones included.
        /// </summary>
        public charges GetByTypeCodeValue(string code)
        {
            charges retVal = new charges();
            foreach (charge c in this)
            {
                if (c.Type.Code == code)
                {
                    retVal.Add(c);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Keeps a charge when its type's Items holds an item with both the given description and
        /// the given item type.
        /// </summary>
        public charges GetByItemDescription(string s, lookupItemType lit)
        {
            charges retVal = new charges();
            foreach (charge c in this)
            {
                if (c.Type.Items.Find(delegate(lookupItem lk)
                {
                    return lk.Description == s && lk.Type == lit;
                }) != null)
                {
                    retVal.Add(c);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Sums the live charges of one type on the leg; no match gives 0.
        /// </summary>
        public decimal GetLegTotal(Guid leg, lookupTypes type)
        {
            decimal total = 0;
            foreach (charge c in NotDeleted)
            {
                if (c.JobLegID == leg & c.Type.Type == type)
                {
                    total += c.Cost;
                }
            }
            return total;
        }

        /// <summary>
        /// Sums the live charges of the type that belong to both the job and the bill; passing
        /// Guid.Empty as billid totals the job's unbilled charges of that type.
        /// </summary>
        public decimal GetJobBillTotal(Guid jobid, Guid billid, lookupTypes type)
        {
            decimal total = 0;
            foreach (charge c in NotDeleted)
            {
                if (c.JobID == jobid && c.Type.Type == type && c.BillID == billid)
                {
                    total += c.Cost;
                }
            }
            return total;
        }

        /// <summary>
        /// Get the total cost of a whole bill/invoice
        /// </summary>
        public decimal GetBillTotal(Guid billID, BillingMode mode)
        {
            // Driver mode adds Driver_Costs and subtracts Driver_Deductions; any other mode adds
            // Client_Charges and subtracts Client_Payments_and_Credit. Charges of other types are
            // ignored. Example: charges of 100 and 40 with a payment of 30 give 110.
            decimal total = 0;
            foreach (charge c in NotDeleted)
            {
                if (c.BillID == billID && c.Type.Type == (mode == BillingMode.Driver ? lookupTypes.Driver_Costs : lookupTypes.Client_Charges))
                {
                    total += c.Cost;
                }
                else if (c.BillID == billID && c.Type.Type == (mode == BillingMode.Driver ? lookupTypes.Driver_Deductions : lookupTypes.Client_Payments_and_Credit))
                {
                    total -= c.Cost;
                }
            }
            return total;
        }

        /// <summary>
        /// Get the charges taken from a bill
        /// </summary>
        public charges GetChargesByBillId(Guid billID, PersonType pt)
        {
            // Any PersonType other than Driver selects Client_Charges.
            charges retVal = new charges();
            foreach (charge c in NotDeleted)
            {
                if (c.BillID == billID && c.Type.Type == (pt == PersonType.Driver ? lookupTypes.Driver_Costs : lookupTypes.Client_Charges))
                {
                    retVal.Add(c);
                }

            }
            return retVal;
        }

        /// <summary>
        /// Get the deductions taken from a bill
        /// </summary>
        public charges GetDeductionsByBillId(Guid billID, PersonType pt)
        {
            // Driver selects Driver_Deductions; any other PersonType selects
            // Client_Payments_and_Credit.
            charges retVal = new charges();
            foreach (charge c in NotDeleted)
            {
                if (c.BillID == billID && c.Type.Type == (pt == PersonType.Driver ? lookupTypes.Driver_Deductions : lookupTypes.Client_Payments_and_Credit))
                {
                    retVal.Add(c);
                }

            }
            return retVal;
        }

        /// <summary>
        /// Get the total cost of a whole bill/invoice including VAT value
        /// </summary>
        public decimal GetBillTotalIncVAT(Guid billID, BillingMode mode)
        {
            // Deductions coded CCP are held apart in cpAmount, so they come off after VAT is added
            // rather than before.
            decimal total = 0;
            decimal cpAmount = 0;
            foreach (charge c in NotDeleted)
            {
                if (c.BillID == billID && c.Type.Type == (mode == BillingMode.Driver ? lookupTypes.Driver_Costs : lookupTypes.Client_Charges))
                {
                    total += c.Cost;
                }
                else if (c.BillID == billID && c.Type.Type == (mode == BillingMode.Driver ? lookupTypes.Driver_Deductions : lookupTypes.Client_Payments_and_Credit))
                {
                    if (c.Type.Code == "CCP")
                        cpAmount += c.Cost;
                    else
                        total -= c.Cost;
                }
            }

            //apply the vat value
            total += total / 100 * decimal.Parse(cache.AppInfo.GetByValueName("vatamount", "15").AppValue);

            //apply the cp value
            total -= cpAmount;
            // The VAT setting is treated as a percentage and read with decimal.Parse, which throws
            // on a non-numeric value. Example with 15: charges of 200, a deduction of 20 and a CCP
            // deduction of 30 give 180 + 180 / 100 × 15 = 207, then 207 − 30 = 177.
            return total;
        }

        /// <summary>
        /// return the amount of charges for a given bill and type
        /// </summary>
        /// <param name="type">either a payment or a charge</param>
        public decimal GetBillAmount(Guid billID, lookupTypes type)
        {
            // A plain sum of the bill's live charges of one type; nothing is subtracted.
            decimal retVal = 0;
            foreach (charge c in NotDeleted)
            {
                if (c.BillID == billID && c.Type.Type == type)
                {
                    retVal +=  c.Cost;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Applies the NotDeleted filter inline; an empty list gives 0.
        /// </summary>
        public decimal GetTotal(lookupTypes type)
        {
            decimal total = 0;
            foreach (charge c in this)
            {
                if (c.Type.Type == type & !c.Deleted)
                {
                    total += c.Cost;
                }
            }
            return total;
        }

        /// <summary>
        /// Writes every charge, deleted or not, as a charge element under a charges root; each
        /// charge fills in its own element through UpdateXml.
        /// </summary>
        public string ToXML()
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml("<charges></charges>");

            XmlNode xmlNode;
            foreach (charge c in this)
            {
                xmlNode = xdoc.CreateNode(XmlNodeType.Element, "charge", "");
                c.UpdateXml(xmlNode, xdoc);
                xdoc.DocumentElement.AppendChild(xmlNode);
            }

            return xdoc.OuterXml;
        }

        /// <summary>
        /// The compressed flag has to match the one given to Serialise, because gzip is undone only
        /// when it is set.
        /// </summary>
        public static charges Deserialise(byte[] b, bool compressed)
        {
            if (compressed)
                b = GZipTest.GZipDecompress(b);

            using (MemoryStream mem = new MemoryStream(b))
            {
                return (charges)Serialiser.Deserialize(mem);
            }
        }

        /// <summary>
        /// Writes through the shared serializer, then gzips the bytes only when asked.
        /// </summary>
        public static byte[] Serialise(charges l, bool compressed)
        {
            byte[] b;
            using (MemoryStream mem = new MemoryStream())
            {
                Serialiser.Serialize(mem, l);
                b = mem.ToArray();
            }

            if (compressed)
                b = GZipTest.GZipCompress(b);

            return b;
        }

        private static XmlSerializer serialiser;
        [XmlIgnore()]
        public static XmlSerializer Serialiser
        {
            get
            {
                // Built once and kept; charge and lookup are listed as extra
                // types because the list is untyped.
                return serialiser ?? (serialiser = new XmlSerializer(typeof(charges), new Type[] { typeof(charge), typeof(lookup) }));
            }
        }

    }
}
