/*
 * Builds the page's onload script, which starts the client map and, when the booked job's last leg
 * has a non-zero X, also draws the job route. Page_Load calls setupMap on every load. setupMap
 * reads the map settings from AppInfo with "0" defaults, optionally appends a showJob call, and
 * writes the script to the master page's body onload attribute, replacing any value already there.
 * EncodeJsString escapes the leg strings so they stay inside single quotes.
 */
namespace fenberel.Controls
{
	using System;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.UI.HtmlControls;
	using System.Text;
	using static TransportEntities.cache;
	using TransportEntities;

	partial class Map : System.Web.UI.UserControl
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			setupMap();
		}

		public string MapStyle
		{
			get { return this.myMap.Attributes["style"].ToString(); }
			set { this.myMap.Attributes["style"] = value; }
		}

		private void setupMap()
		{
			// Setup map controls for the UI
			HtmlGenericControl body = (HtmlGenericControl)Page.Master.FindControl("body");
			StringBuilder sb = new StringBuilder();

			// The settings go in as bare script arguments. X and Y use AppValue as text, while the
			// other three use AppIntValue.
			sb.Append(string.Format(
				"GetMap({0},{1},{2},{3},{4});",
				AppInfo.GetByValueName("WEBSITE_MAP_X", "0").AppValue,
				AppInfo.GetByValueName("WEBSITE_MAP_Y", "0").AppValue,
				AppInfo.GetByValueName(applicaionInfos.DISTANCE_TYPE, "0").AppIntValue.ToString(),
				AppInfo.GetByValueName(applicaionInfos.MAP_CONTROL, "0").AppIntValue.ToString(),
				AppInfo.GetByValueName(applicaionInfos.MAP_OPTIMISE_TYPE, "0").AppIntValue.ToString()));

			// Order matters: LastLeg is read only after the count check. The route is drawn only
			// once the last leg has a non-zero X.
			if (fenberel.Classes.CurrentUser.BookedJob != null && fenberel.Classes.CurrentUser.BookedJob.JobLegs.Count > 0 && fenberel.Classes.CurrentUser.BookedJob.JobLegs.LastLeg.Address.X != 0)
			{
				// The leg strings sit inside single-quoted script arguments, so they are encoded.
				sb.Append(string.Format(
					"showJob('{0}',{1}, '{2}');",
					EncodeJsString(fenberel.Classes.CurrentUser.BookedJob.JobLegs.ToLatLong()),
					fenberel.Classes.CurrentUser.BookedJob.JobLegs.Count.ToString(),
					EncodeJsString(fenberel.Classes.CurrentUser.BookedJob.JobLegs.ToLatLongDesc())));
			}

			// attach the map
			if (body.Attributes["onload"] != null)
				body.Attributes["onload"] = sb.ToString();
			else
				body.Attributes.Add("onload", sb.ToString());

		}

		private static string EncodeJsString(string value)
		{
			// A null value becomes an empty string, so the quoted script argument is ''.
			if (value == null)
				return string.Empty;

			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (char.IsLetterOrDigit(c) || c == ' ' || c == ',' || c == '.' || c == '-')
					sb.Append(c);
				else
					sb.AppendFormat("\\u{0:x4}", (int)c);
			}
			return sb.ToString();
		}
	}
}
