/*
 * Holds a job's legs in an ArrayList, built empty or as one jobLeg per DataTable row. Each leg has
 * an Order. FirstLeg, LastLeg, PreviouseLeg and NextLeg pick the lowest, highest or adjacent order
 * among undeleted legs. MoveUp, MoveDown and Delete rewrite orders, and the two moves then sort
 * the list with jobOrder. Delete only flags a leg that has an Id, so it stays in the list and most
 * views and totals skip it. ToXML emits only legs that are unsaved or have an unsaved address.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;

namespace TransportEntities
{
	/// <summary>
	/// Summary description for jobLegs.
	/// </summary>
	[Serializable()]
	public class jobLegs : ArrayList
	{
        /// <summary>
        /// The owning job. The parameterless and DataTable-only constructors leave it null until
        /// Job is set.
        /// </summary>
        private job _job;

        #region constructors
        public jobLegs() : base()
		{
		}
        
        public jobLegs(job job) {
            _job = job;
        }

        public jobLegs(DataTable datatableLegs, job job) {
            _job = job;
            foreach (DataRow row in datatableLegs.Rows)
                base.Add(new jobLeg(row, job));
        }

        public jobLegs(DataTable datatableLegs) {
            foreach (DataRow row in datatableLegs.Rows)
                base.Add(new jobLeg(row));
        }
        #endregion


        #region Accessors

        /// <summary>
        /// Walks the legs of j.JobLegs, not this instance's items, and points each one back at j.
        /// </summary>
        public void UpdateItems(job j)
        {
            foreach (jobLeg _jobLeg in j.JobLegs)
            {
                _jobLeg.Job = j;
            }
        }

        /// <summary>
        /// Appends one new leg to newJob for each leg of oldJob, deleted ones included, and copies
        /// into it with dateDiff passed through.
        /// </summary>
        public void Copy(job oldJob, job newJob, long dateDiff)
        {
            foreach (jobLeg _jobLeg in oldJob.JobLegs)
            {
                newJob.JobLegs.AddNewLeg(newJob).Copy(_jobLeg, newJob, dateDiff);
            }
        }

        /// <summary>
        /// Adds each leg as its own item; the inherited Add(object) given a jobLegs would store the
        /// whole collection as a single item.
        /// </summary>
        public void Add(jobLegs jls)
        {
            foreach (jobLeg jl in jls)
            {
                base.Add(jl);
            }
        }

        /// <summary>
        /// Includes deleted legs, so Changed then reports true for any non-empty list.
        /// </summary>
        public void MakeDirty()
        {
            foreach (jobLeg _jobLeg in this)
                _jobLeg.SavedState = EntitySavedState.Dirty;
        }

        [System.Xml.Serialization.XmlIgnore()]
        public job Job
        {
            get { return _job; }
            set { _job = value; }
        }
        
        [System.Xml.Serialization.XmlIgnore()]
        public charges Charges
        {
            get
            {
                // Built fresh on each read from the charges of every leg, deleted ones included.
                charges _charges = new charges();
                foreach (jobLeg _jobLeg in this)
                    foreach (charge _charge in _jobLeg.Charges)
                        _charges.Add(_charge);
                return _charges;
            }
        }
        
        [System.Xml.Serialization.XmlIgnore()]
        public stockActions StockActions
        {
            get
            {
                stockActions _stockActions = new stockActions();
                foreach (jobLeg _jobLeg in this)
                    foreach (stockAction _jobstockAction in _jobLeg.StockActions)
                        _stockActions.Add(_jobstockAction);
                return _stockActions;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public jobLeg SelectedLeg
        {
            // The getter returns the first leg whose Selected flag is set, or null. The setter
            // selects the leg with the matching Id and clears the flag on all others. A null value
            // throws NullReferenceException when the list is not empty.
            get
            {
                foreach(jobLeg _jobLeg in this)
                    if(_jobLeg.Selected)
                        return _jobLeg;
                return null;
            }
            set
            {
                foreach(jobLeg _jobLeg in this)
                    if(_jobLeg.Id == value.Id)
                        _jobLeg.Selected = true;
                    else
                        _jobLeg.Selected = false;
            }
        }
        #endregion

        #region Methods

        #region ToXML

        /// <summary>
        /// Each chosen leg is written by UpdateXml with the given job. When nothing is unsaved, the
        /// root legs element comes back with no children.
        /// </summary>
        public string ToXML(job Job)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<legs></legs>");

            XmlNode node;

			foreach(jobLeg _jobLeg in this)
				if(!_jobLeg.Saved || !_jobLeg.Address.Saved)
				{
					node = doc.CreateNode(XmlNodeType.Element,"leg","");
					_jobLeg.UpdateXml(node,doc,Job);
					doc.DocumentElement.AppendChild(node);
				}

            return doc.OuterXml;
        }

        #endregion

        //move selected item1 step(s) in 
        public void MoveUp(int order)
        {
            // The swap assumes consecutive orders: with legs at orders 2 and 3, MoveUp(3) gives
            // the old order-2 leg order 3 and the moved leg order 2. An order of 1 or below
            // throws.
            if (order > 1)
            {
                jobLeg myleg = this.GetByOrder(order);
                jobLeg prevleg = PreviouseLeg(GetByOrder(order));

                prevleg.Order = prevleg.Order + 1;
                myleg.Order = myleg.Order - 1;
                IComparer ic = new jobOrder();
                // Sorting by Order keeps list positions, and so enumeration-based output, in step
                // with the new orders.
                this.Sort(0, this.Count, ic);

            }
            else
                throw new Exception("Cannot move job leg, out of range.");

        }

        public int DriverPendingCount
        {
            get
            {
                // Counts legs whose DriverCompleted is still DateTime.MinValue, deleted legs
                // included.
                int count = 0;
                foreach (jobLeg leg in this)
                    if (leg.DriverCompleted == DateTime.MinValue)
                        count++;

                return count;
            }
        }

        public void MoveDown(int order)
        {
            // Moving the last undeleted leg down is refused. Swaps orders with the next undeleted
            // leg and re-sorts.
            if (order < this.InUseCount)
            {
                // Example with undeleted legs at orders 1 to 4: MoveDown(2) moves the order-3 leg
                // to 2 and the moved leg to 3. MoveDown(4) throws because 4 is not below
                // InUseCount.
                jobLeg nextleg = NextLeg(GetByOrder(order));
                jobLeg myleg = this.GetByOrder(order);

                myleg.Order = myleg.Order + 1;
                nextleg.Order = nextleg.Order - 1;

                IComparer ic = new jobOrder();
                this.Sort(0, this.Count, ic);
            }
            else
                throw new Exception("Cannot move job leg, out of range.");
        }

        //move job leg to deleted and rebase orders
        public void Delete(jobLeg djl)
        {
            // Every other leg with a higher Order, deleted or not, drops by one. Deleting order 2
            // of 1 to 4 leaves the rest at 1, 2 and 3, while the deleted leg keeps its own Order.
            IEnumerator en = new ArrayList(this).GetEnumerator();

            while (en.MoveNext())
            {
                if ((en.Current as jobLeg).Id == djl.Id)
                {
                    if (djl.Charges.JobLegContainsPayments(djl.Id))
                        throw new Exception("Cannot delete job leg as it contains charges that have been paid.");

                    // Legs with an Id are only flagged deleted so the store can remove them; the
                    // loop runs over a copy, so a leg removed from the list does not end it.
                    if (djl.Id != Guid.Empty)
                        djl.Delete();
                    else
                        this.Remove(en.Current as jobLeg);

                    //remove the charges too.
                    djl.Charges.DeleteLegCharges(djl.Id);
                }
                else if ((en.Current as jobLeg).Order > djl.Order)
                {
                    (en.Current as jobLeg).Order = (en.Current as jobLeg).Order - 1;
                }

            }

        }

        public jobLeg AddNewLeg(job job)
        {
            // ArrayList.Add returns the new item's index, which is used to hand back the leg just
            // appended.
            return this[this.Add(new jobLeg(job))] as jobLeg;
        }

        [System.Xml.Serialization.XmlIgnore()]
        public DateTime Start
        {
            // Falls back to the current time when there is no undeleted leg.
            get { return (FirstLeg != null ? FirstLeg.Time : DateTime.Now); }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public jobLeg NotCompletedLeg
        {
            get
            {
                // Picks by list position, not by Order.
                foreach (jobLeg l in this)
                    if (l.DriverCompleted == DateTime.MinValue && !l.Deleted)
                        return l;
                return null;
            }
        }

        public bool ContainsDriver(Guid driverid)
        {
            bool found = false;
            // Each item is cast to jobSummary, so an item of another type throws
            // InvalidCastException. The result is true when any item's JobLocation.PersonID
            // matches.
            foreach (jobSummary j in this)
                if (j.JobLocation.PersonID == driverid)
                    found = true;

            return found;
        }

        public bool ContainsPostcode(string pcode)
        {
            bool found = false;
            // Runs a case-insensitive substring test over all legs, deleted ones included; an
            // empty pcode matches any leg. ContainsLegReference applies the same test to
            // LegReference.
            foreach (jobLeg j in this)
                if (j.Postcode.ToUpper().Contains(pcode.ToUpper()))
                    found = true;

            return found;
        }

        public bool ContainsLegReference(string legref)
        {
            bool found = false;
            foreach (jobLeg j in this)
                if (j.LegReference.ToUpper().Contains(legref.ToUpper()))
                    found = true;

            return found;
        }

        [System.Xml.Serialization.XmlIgnore()]
        public jobLeg FirstLeg
        {
            get
            {
                jobLeg result = null;
                foreach (jobLeg l in this)
                    if (!l.Deleted && l.Order < (result == null ? l.Order + 1 : result.Order))
                    {
                        result = l;
                    }
                return result;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public jobLeg UnrouteLeg
        {
            get
            {
                jobLeg result = null;
                foreach (jobLeg l in this)
                    if (!l.Deleted)
                        if (l.Order < (result == null ? l.Order + 1 : result.Order))
                        {
                            if (l.RouteId == Guid.Empty)
                            {
                                result = l;
                            }
                        }
                return result;
            }
        }
        
        [System.Xml.Serialization.XmlIgnore()]
        public bool Changed
        {
            get
            {
                foreach (jobLeg jl in this)
                    if (jl.SavedState != EntitySavedState.Clean)
                        return true;
                return false;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public jobLeg LastLeg
        {
            get
            {
                jobLeg result = null;
                foreach (jobLeg l in this)
                    if (!l.Deleted && l.Order > (result == null ? l.Order - 1 : result.Order))
                        result = l;
                return result;
            }
        }

        public string ToLatLong()
        {
            string result = string.Empty;

            foreach (jobLeg l in this)
            {
                if (!l.Deleted)
                {
                    result += string.Format("{0},", l.Address.LatLong);
                }
            }

            // Trim strips every leading and trailing comma, so no trailing separator remains and
            // an empty result stays empty.
            return result.Trim(',');
        }

        public string ToLatLongDesc()
        {
            string result = string.Empty;
            string temp;
            pod p;
            foreach (jobLeg l in this)
            {
                if (!l.Deleted)
                {
                    p = l.PODs.Find(delegate(pod p2) { return p2.PodType == PODType.PDA; });
                    p = null; //turns off the signing

                    // Builds an HTML snippet per undeleted leg, with address, driver, client and
                    // vehicle text escaped by SecurityElement.Escape. The "of" count uses the
                    // job's whole leg count, deleted legs included.
                    temp = string.Format("<img src=Images/home32.png /><b>Location {0} of {1}</b><br>{2}<br><b>Driver:</b> {3}<br/><b>Client:</b> {4}<br/><b>Vehicle:</b> {5}<br/><b>Booked:</b> {6}<br><b>Time:</b> {7}{8}",
                        l.Order.ToString(), (l.Job != null ? l.Job.JobLegs.Count.ToString() : ""), System.Security.SecurityElement.Escape(l.Address.FullAddress).Replace(System.Environment.NewLine, "<br />"), (l.Job != null && l.Job.Driver != null ? System.Security.SecurityElement.Escape(l.Job.Driver.Description) : ""),
                        (l.Job != null && l.Job.Client != null ? System.Security.SecurityElement.Escape(l.Job.Client.Description) : ""), (l.Job != null && l.Job.Vehicle != null ? System.Security.SecurityElement.Escape(l.Job.VehicleType.Description) : ""), (l.Job != null ? l.Job.Created.ToString("f") : ""), l.Time.ToString("f"),
                        (p != null ? string.Format("<img src=signature.aspx?id={0} />", p.Id.ToString()) : string.Empty));


                    // Commas inside a snippet become <br>, so the only commas left in the result
                    // separate one leg's snippet from the next.
                    result += string.Format("{0},", temp.Replace(",", "<br>"));
                }
            }
            return result.Trim(',');
        }


        public jobLeg GetByOrder(int order)
        {
            // Returns the first match by list position; deleted legs can match, and the result is
            // null when none does.
            foreach (jobLeg jl in this)
                if (jl.Order == order)
                    return jl;
            return null; //jobfilter match
        }

        public jobLeg GetByID(Guid id)
        {
            foreach (jobLeg jl in this)
                if (jl.Id == id)
                    return jl;
            return null; //jobfilter match
        }

        public jobLegs GetByJobID(Guid id)
        {
            // The returned list shares the leg objects but has no Job set.
            jobLegs result = new jobLegs();
            foreach (jobLeg jl in this)
                if (jl.JobID == id)
                    result.Add(jl);
            return result; //jobfilter match
        }

        // get all job legs not deleted (order changed after delete)
        [System.Xml.Serialization.XmlIgnore()]
        public jobLegs NotDeleted
        {
            get
            {
                // Returns a new list sharing the same leg objects, with no Job set.
                jobLegs jlnew = new jobLegs();
                foreach (jobLeg jl in this)
                    if (!jl.Deleted)
                        jlnew.Add(jl);

                return jlnew;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public jobLegs CollectionLegs
        {
            get
            {
                jobLegs jlnew = new jobLegs();
                foreach (jobLeg jl in this)
                    if (!jl.Deleted && jl.Id != LastLeg.Id && jl.JobLegType != JobLegType.Warehouse)
                        jlnew.Add(jl);

                return jlnew;
            }
        }

        public jobLegs DeliveryLegs(Guid collectionId)
        {
            jobLegs jlnew = new jobLegs();
            jobLeg collLeg = GetByID(collectionId);

            // collectionId must name a leg in this list; otherwise the Order comparison throws
            // once an undeleted leg other than the first is reached. Example: a collection at
            // order 2 of 1 to 4 yields the non-warehouse legs at orders 3 and 4.
            foreach (jobLeg jl in this)
                if (!jl.Deleted && jl.Id != FirstLeg.Id && collLeg.Order < jl.Order && jl.JobLegType != JobLegType.Warehouse)
                    jlnew.Add(jl);

            return jlnew;
        }

        public int InUseCount
        {
            get
            {
                int i = 0;
                foreach (jobLeg jl in this)
                    if (!jl.Deleted)
                        i++;

                return i;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public decimal Distance
        {
            get
            {
                // Sums Distance over undeleted legs; the result is 0 when there are none.
                decimal distance = 0;
                foreach (jobLeg jl in this)
                    if (!jl.Deleted)
                        distance = (distance + jl.Distance);

                return distance;
            }
        }

        public jobLeg PreviouseLeg(jobLeg currentleg)
        {
            jobLeg result = null;
            foreach (jobLeg l in this)
                if (!l.Deleted && l.Order < currentleg.Order && l.Order > (result == null ? l.Order - 1 : result.Order))
                    result = l;
            return result;
        }

        public jobLeg NextLeg(jobLeg currentleg)
        {
            jobLeg result = null;
            foreach (jobLeg l in this)
                if (!l.Deleted && l.Order > currentleg.Order && l.Order < (result == null ? l.Order + 1 : result.Order))
                    result = l;
            return result;
        }

        #region ToString
        public override string ToString()
        {
            string s = "";
            // Each undeleted leg gives an address line and a long-date, short-time line, followed
            // by a blank line.
            foreach (jobLeg jl in this)
                if (!jl.Deleted)
                {
                    s += string.Format("Address: {0}", jl.Address.FullAddress);
                    s += Environment.NewLine;
                    s += string.Format("Time: {0} {1}", jl.DateTime.ToLongDateString(), jl.DateTime.ToShortTimeString());
                    s += Environment.NewLine;
                    s += Environment.NewLine;
                }
            return s;
        }
        #endregion

		/// <summary>
		/// Returns undeleted legs in list position order, as a generic list sharing the same
		/// objects.
		/// </summary>
		public System.Collections.Generic.List<jobLeg> ToList()
		{
			System.Collections.Generic.List<jobLeg> jl = new System.Collections.Generic.List<jobLeg>();
			foreach(jobLeg leg in this)
			{
				if(!leg.Deleted)
				{
					jl.Add(leg);
				}
			}
			return jl;
		}
		#endregion
    }
}
