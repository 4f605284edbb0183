/*
 * Keeps job summaries in an untyped ArrayList and provides lookups, filters and XML transport for
 * them. When built from a data table, each row is one leg. Rows sharing a job id merge into one
 * summary with several legs, deleted jobs are dropped, and the result is sorted latest Time first.
 * Stock actions and their items are attached afterwards by LoadActions and then LoadActionsItems;
 * that order matters because items are found through actions already on the legs. The comparer
 * classes order summaries by Time or Created for ArrayList.Sort.
 */
namespace TransportEntities
{
	using System;
	using System.IO;
	using System.Xml.Serialization;
	using System.Collections;

	using TransportEntities;
	
	
	/// <summary>
	/// ArrayList that holds job summaries
	/// </summary>
	[Serializable()]
	public class jobSummaries :	ArrayList
	{
        /// <summary>
        /// Pushed to every job held at the time the DisplayType setter runs. Jobs added afterwards
        /// are not updated by it.
        /// </summary>
        private jobSummaryDisplayType displayType = jobSummaryDisplayType.Firstleg;

		public jobSummaries()
		{
		}

		public jobSummaries(System.Data.DataTable datatableJobs)
		{
            jobSummary jb;
            foreach (System.Data.DataRow r in datatableJobs.Rows)
            {
                jb = new jobSummary(r);
                // The first row for a job id creates the summary and its first leg. Later rows
                // with that id only add a leg to the existing summary. Deletion is judged from the
                // summary built from the row itself, so a deleted row adds nothing on either path.
                if (this.ByID(jb.Id) == null)
                {
                    if (!jb.Deleted)
                    {
                        this.Add(jb);
                        jb.Legs.Add(new jobLeg(r, jb));
                    }
                }
                else
                {
                    if (!jb.Deleted)
                    {
                        jobSummary parent = this.ByID(jb.Id);
                        parent.Legs.Add(new jobLeg(r, parent));
                    }
                }
            }
            // jobSummaryTimeOrder puts the later Time first, for example 11:00 before 09:00.
            if(this.Count>1)
                this.Sort(0, this.Count, new jobSummaryTimeOrder());
        }

        /// <summary>
        /// Each element goes through ArrayList.Add(object), so the summaries are appended one by
        /// one rather than the list being added as a single item.
        /// </summary>
        public void Add(jobSummaries js)
        {
            foreach (jobSummary j in js)
            {
                this.Add(j);
            }
        }

		/// <summary>
		/// Returns the first job with that driver in list order, or null; further jobs for the same
		/// driver are not returned.
		/// </summary>
		public jobSummary GetByDriverID(Guid driverid)
		{
			foreach(jobSummary j in this)
			{
				if(j.DriverID==driverid)
					return j;
			}
			return null;
		}

		public jobSummary ByID(Guid jobid)
		{
			foreach(jobSummary j in this)
			{		
				if(j.Id == jobid)
					return j;
			}
			return null;
		}

        /// <summary>
        /// Searches each stock action on each leg of each job and returns null when none has the
        /// id.
        /// </summary>
        public stockAction GetAction(Guid actionid)
        {
            foreach (jobSummary j in this)
            {
                foreach (jobLeg l in j.Legs)
                {
                    foreach (stockAction s in l.StockActions)
                    {
                        if (s.Id == actionid)
                            return s;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Each id is prefixed by a space, so two jobs give " id1 id2" with a leading space, and an
        /// empty list gives an empty string.
        /// </summary>
        public string IDs()
        {	string ids = string.Empty;
            foreach(jobSummary job in this)
            {
                ids = string.Format("{0} {1}",ids , job.Id.ToString());
            }
            return ids;
        }

        public jobLegs JobLegs()
        {
            jobLegs jbs = new jobLegs();
            foreach(jobSummary j in this)
            {
                jbs.AddRange(j.Legs.NotDeleted);
            }
            return jbs;
        }

        /// <summary>
        /// A leg qualifies by having at least one non-deleted stock action. Unlike JobLegs, the
        /// leg's own deleted state is not checked here.
        /// </summary>
        public jobLegs RoutingLegs()
        {
            jobLegs jbs = new jobLegs();
            foreach (jobSummary j in this)
            {
                foreach (jobLeg l in j.Legs)
                {
                    if (l.StockActions.NotDeleted.Count > 0)
                    {
                        jbs.Add(l);
                    }
                }
            }
            return jbs;
        }

        /// <summary>
        /// Actions whose job or leg is not in this list are skipped without notice. Call this
        /// before LoadActionsItems.
        /// </summary>
        public void LoadActions(stockActions sas)
        {
            foreach(stockAction sa in sas)
            {
                if(this.ByID(sa.JobID) != null && this.ByID(sa.JobID).GetLegByID(sa.JobLegID) != null)
                    this.ByID(sa.JobID).GetLegByID(sa.JobLegID).StockActions.Add(sa);
            }
        }
        /// <summary>
        /// Items are matched by ActionID against actions already attached to legs, so an item whose
        /// action is absent is skipped.
        /// </summary>
        public void LoadActionsItems(stockItems sis)
        {
            foreach (stockItem si in sis)
            {
                if (this.GetAction(si.ActionID) != null)
                    this.GetAction(si.ActionID).Items.Add(si);
            }
        }

        /// <summary>
        /// The returned list holds the same jobSummary objects, so changes made through it show in
        /// this list as well.
        /// </summary>
        public jobSummaries GetWaiting()
        {
            jobSummaries js = new jobSummaries();
            foreach (jobSummary j in this)
            {
                if (j.Waiting)
                    js.Add(j);
            }
            return js;
        }

        public jobSummaries GetInProgress()
        {
            jobSummaries js = new jobSummaries();
            foreach (jobSummary j in this)
            {
                if (j.InProgress)
                    js.Add(j);
            }
            return js;
        }

        public jobSummaryDisplayType DisplayType
        {
            get
            {
                return displayType;
            }
            set
            {
                displayType = value;
                foreach (jobSummary j in this)
                {
                    j.DisplayType = displayType;
                }
            }
        }

        public jobSummaries GetComplete()
        {
            jobSummaries js = new jobSummaries();
            foreach (jobSummary j in this)
            {
                if (j.Completed)
                    js.Add(j);
            }
            return js;
        }

        /// <summary>
        /// Sets each leg's JobSummary to the job whose Legs contains it, so the back-links match
        /// the current structure.
        /// </summary>
        public void UpdateLegs()
        {
            foreach (jobSummary j in this)
            {
                foreach (jobLeg l in j.Legs)
                    l.JobSummary = j;
            }

        }
	
		#region Networking


        public static jobSummaries Deserialise(byte[] b, bool compressed)
        {
            // Decompression happens before XML parsing, so the flag must match the one used in
            // Serialise.
            if (compressed) b = GZipTest.GZipDecompress(b);
            using (MemoryStream m = new MemoryStream(b))
            {
                return (jobSummaries)Serialiser.Deserialize(m);
            }

        }

        public static byte[] Serialise(jobSummaries l, bool compressed)
        {
            byte[] b;
            using (System.IO.MemoryStream m = new System.IO.MemoryStream())
            {
                Serialiser.Serialize(m, l);
                b = m.ToArray();
            }
            if (compressed) b = GZipTest.GZipCompress(b);
            return b;
        }
        private static XmlSerializer serialiser;
        [XmlIgnore]
        public static XmlSerializer Serialiser
        {
            get
            {
                // Created on first use and cached. The extra types cover the objects nested inside
                // the summaries.
                return serialiser ?? (serialiser = new XmlSerializer(typeof(jobSummaries), new Type[] { typeof(jobSummary), typeof(jobLeg), typeof(address), typeof(stockAction), typeof(stockItem) }));
            }
        }

		#endregion
	}

    public class jobSummaryTimeOrder : IComparer
    {

        #region IComparer Members

        /// <summary>
        /// Both arguments must be jobSummary instances; anything else makes the as cast null and
        /// the Time access throw. Returning -1 for the later Time sorts the latest first.
        /// </summary>
        int IComparer.Compare(object x, object y)
        {
            if ((x as jobSummary).Time > (y as jobSummary).Time)
            {
                return -1;
            }
            else if ((x as jobSummary).Time < (y as jobSummary).Time)
            {
                return 1;
            }
            else
                return 0;
        }

        #endregion
    }
    public class jobSummaryCreatedOrder : IComparer
    {

        #region IComparer Members

        /// <summary>
        /// Follows the same pattern on Created, so the later creation time sorts first.
        /// </summary>
        int IComparer.Compare(object x, object y)
        {
            if ((x as jobSummary).Created > (y as jobSummary).Created)
            {
                return -1;
            }
            else if ((x as jobSummary).Created < (y as jobSummary).Created)
            {
                return 1;
            }
            else
                return 0;
        }

        #endregion
    }

    public class jobSummaryTimeOrderDesc : IComparer
    {

        #region IComparer Members

        /// <summary>
        /// Signs are reversed from jobSummaryTimeOrder, so the earlier Time sorts first, for
        /// example 09:00 before 11:00.
        /// </summary>
        int IComparer.Compare(object x, object y)
        {
            if ((x as jobSummary).Time > (y as jobSummary).Time)
            {
                return 1;
            }
            else if ((x as jobSummary).Time < (y as jobSummary).Time)
            {
                return -1;
            }
            else
                return 0;
        }

        #endregion
    }
}
