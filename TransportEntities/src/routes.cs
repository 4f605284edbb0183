/*
 * Holds routes in a generic list. The DataTable constructor makes one route per row of the first
 * table. It then attaches one jobLeg per row of the second table to the route whose Id equals the
 * leg's RouteId. Routes with an empty Master are masters, the rest are children naming a master's
 * Id, and GetByDate searches the children. ToXML writes only unsaved routes, JobLegXML pairs route
 * and leg ids for every leg, and Serialise/Deserialise round-trip the object as XML with optional
 * GZip.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TransportEntities
{
	public class routes {
		private System.Collections.Generic.List<route> _routes =
			new System.Collections.Generic.List<route>();

		#region constructors
		public routes() {
		}

		public routes(DataTableCollection dtcRoute) : this() {
			foreach (DataRow dr in dtcRoute[0].Rows) {
				_routes.Add(new route(dr));
			}

			// Routes must load first. A leg whose RouteId matches no route gets null from GetById
			// and throws NullReferenceException.
			foreach (DataRow dr in dtcRoute[1].Rows) {
				jobLeg jl = new jobLeg(dr);
				GetById(jl.RouteId).Jobs.Add(jl);
			}
		}
		#endregion
		#region object methods


		public route GetByDate(route m, DateTime d) {
			foreach (route r in ChildList) {
				// Dates are compared as short date strings, so time of day is ignored, and m must
				// not be null. The result is null when no child of m starts that day.
				if (r.Start.ToShortDateString() == d.ToShortDateString() && r.Master == m.Id) {
					return r;
				}
			}
			return null; //make a new child route
		}

		public route GetById(Guid id) {
			foreach (route lroute in _routes)
				if (lroute.Id == id)
					return lroute;
			return null;
		}



		#endregion
		#region XML methods

		public string ToXML() {
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<routes></routes>");

			XmlNode node;

			foreach (route lroute in _routes) {
				if (!lroute.Saved) {
					node = doc.CreateNode(XmlNodeType.Element, "route", "");
					lroute.UpdateXml(node, doc);
					doc.DocumentElement.AppendChild(node);
				}

			}

			return doc.OuterXml;
		}


		public string JobLegXML() {
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<legs></legs>");

			XmlNode node;
			// Every leg is listed whatever its saved state, with route_id taken from the leg
			// rather than from the route holding it.
			foreach (route r in _routes) {
				foreach (jobLeg jl in r.Jobs) {

					node = doc.CreateNode(XmlNodeType.Element, "leg", "");

					XmlAttribute att = doc.CreateAttribute("route_id");
					att.Value = jl.RouteId.ToString();
					node.Attributes.Append(att);

					XmlAttribute att2 = doc.CreateAttribute("job_leg_id");
					att2.Value = jl.Id.ToString();
					node.Attributes.Append(att2);

					doc.DocumentElement.AppendChild(node);
				}
			}

			return doc.OuterXml;
		}
		#endregion
		#region properties
		public System.Collections.Generic.List<route> List {
			get { return _routes; }
			set { _routes = value; }
		}
		/// <summary>
		/// FindAll returns a new list on each read, so changes to it do not reach _routes.
		/// </summary>
		[XmlIgnore()]
		public System.Collections.Generic.List<route> MasterList {
			get { return _routes.FindAll(MasterFilter); }
		}
		[XmlIgnore()]
		public System.Collections.Generic.List<route> ChildList {
			get { return _routes.FindAll(ChildFilter); }
		}
		#endregion

		#region Serialise
		/// <summary>
		/// The compressed flag must match the one passed to Serialise.
		/// </summary>
		public static routes Deserialise(byte[] b, bool compressed) {
			if (compressed)
				b = GZipTest.GZipDecompress(b);

			using (MemoryStream ms = new MemoryStream(b)) {
				return (routes)Serialiser.Deserialize(ms);
			}
		}

		public static byte[] Serialise(routes l, bool compressed) {
			byte[] b;
			using (MemoryStream ms = new MemoryStream()) {
				Serialiser.Serialize(ms, l);
				b = ms.ToArray();
			}

			if (compressed)
				b = GZipTest.GZipCompress(b);

			return b;
		}

		private static XmlSerializer serialiser;
		[XmlIgnore()]
		public static XmlSerializer Serialiser {
			// Built once and kept; the extra types let derived legs, summaries and addresses
			// round-trip.
			get { return serialiser ?? (serialiser = new XmlSerializer(typeof(routes), new Type[] { typeof(jobSummary), typeof(jobLeg), typeof(address) })); }
		}
		#endregion

		#region filter
		private bool MasterFilter(route r) {
			if (r.Master == Guid.Empty) {
				return true;
			} else {
				return false;
			}
		}

		private bool ChildFilter(route r) {
			if (r.Master != Guid.Empty) {
				return true;
			} else {
				return false;
			}
		}
		#endregion
	}
}
