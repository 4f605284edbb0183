/*
 * Fills a stock-entry form from the signed-in user's booked job, then turns the submitted form
 * into stock actions on that job's legs. setData must run first, because it binds the legs,
 * consignments and lookup lists that ApplyActions later reads back by parsing Guids and numbers
 * out of the controls.
 */
namespace fenberel.Controls
{
	using System;
	using System.Collections;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.UI.HtmlControls;
	using System.Collections.Generic;
	using fenberel.Classes;
	using static TransportEntities.cache;
	using TransportEntities;

	partial class AddStock : System.Web.UI.UserControl
	{
		protected void Page_Load(object sender, EventArgs e)
		{

		}

		public void setData()
		{
			if (CurrentUser.BookedJob == null)
				return;

			// Cleared first so that repeated calls do not pile up options. When the combined
			// option is added, it becomes item 0 and so the default selection.
			rblAction.Items.Clear();
			if (CurrentUser.BookedJob.JobLegs.NotDeleted.Count > 1)
			{
				rblAction.Items.Add("Collection + Delivery", 0);
				cboDrop.TextField = "FullAddress";
				cboDrop.ValueField = "Id";
				// Drop choices are the delivery legs relative to the first leg, and the last one
				// returned is preselected.
				cboDrop.DataSource = CurrentUser.BookedJob.JobLegs.DeliveryLegs(CurrentUser.BookedJob.JobLegs.FirstLeg.Id);
				cboDrop.DataBind();
				cboDrop.SelectedIndex = cboDrop.Items[cboDrop.Items.Count - 1].Index;
			}

			cboPick.TextField = "FullAddress";
			cboPick.ValueField = "Id";
			cboPick.DataSource = CurrentUser.BookedJob.JobLegs;
			cboPick.DataBind();
			cboPick.SelectedIndex = cboPick.Items[0].Index;

			rblAction.Items.Add("Collection", (int)StockActionType.Collection);
			rblAction.Items.Add("Delivery", (int)StockActionType.Delivery);
			rblAction.SelectedIndex = rblAction.Items[0].Index;

			stockAction sa = new stockAction();
			sa.Job = CurrentUser.BookedJob;
			sa.Action = StockActionType.Collection;

			List<stockAction> sas = new List<stockAction>();
			// Keeps one action per consignment value, so actions with consignments A, A, B give
			// the list A, B.
			foreach (stockAction s in CurrentUser.BookedJob.JobLegs.StockActions)
				if (sas.Find(p => p.Consignment == s.Consignment) == null)
					sas.Add(s);

			// The new collection action goes last, so item 0 stays the first existing consignment
			// whenever the job has any.
			sas.Add(sa); // added for updates
			cboConsignment.DataSource = sas;
			cboConsignment.TextField = "Consignment";
			cboConsignment.DataBind();
			cboConsignment.SelectedIndex = cboConsignment.Items[0].Index;

			// Type
			ArrayList StockTypes = TransportEntities.cache.Lookups.GetLookupTypeValues(lookupTypes.Stock_Types);
			// A Not Set entry with an empty Guid is placed ahead of the cached stock types and
			// selected, so an untouched form submits Guid.Empty as the type.
			lookup l = new lookup(lookupTypes.Stock_Types);
			l.Id = Guid.Empty;
			l.Name = "Not Set";
			l.Description = "Not Set";
			StockTypes.Insert(0, l);
			cboStockType.TextField = "Description";
			cboStockType.ValueField = "Id";
			cboStockType.DataSource = StockTypes;
			cboStockType.DataBind();
			cboStockType.SelectedIndex = cboStockType.Items[0].Index;

			// Category
			ArrayList StockCategories = TransportEntities.cache.Lookups.GetLookupTypeValues(lookupTypes.Delivery_Category);
			// The same Not Set placeholder for categories, whose Guid.Empty ApplyActions passes
			// straight through as the category id.
			l = new lookup(lookupTypes.Delivery_Category);
			l.Id = Guid.Empty;
			l.Name = "Not Set";
			l.Description = "Not Set";
			StockCategories.Insert(0, l);
			cboCategory.TextField = "Description";
			cboCategory.ValueField = "Id";
			cboCategory.DataSource = StockCategories;
			cboCategory.DataBind();
			cboCategory.SelectedIndex = cboCategory.Items[0].Index;
		}

		public event StockUpdateEventHandler SaveAction;

		public stockActions ApplyActions()
		{
			// Value 0 is the combined option, and only that path reads the drop leg. Any other
			// value is cast to StockActionType. Guid, int.Parse and decimal.Parse throw on text
			// they cannot read.
			if (rblAction.Value.ToString() == "0")
			{
				return CurrentUser.BookedJob.JobLegs.StockActions.ApplyCD(
						 CurrentUser.BookedJob.JobLegs.GetByID(new Guid(cboPick.Value.ToString())),
						 Lookups.GetLookupTypeValue(new Guid(cboStockType.Value.ToString())),
						 cboConsignment.Text,
						 Guid.Empty, // default site
						 CurrentUser.BookedJob.JobLegs.GetByID(new Guid(cboDrop.Value.ToString())),
						 int.Parse(txtNumberOfItems.Text),
						 txtDescription.Text,
						 txtClientNumber.Text,
						 new Guid(cboCategory.Value.ToString()),
						 int.Parse(txtNumberOfItems.Text),
						 decimal.Parse(txtHeigth.Text),
						 decimal.Parse(txtWidth.Text),
						 decimal.Parse(txtLength.Text),
						 decimal.Parse(txtWeigth.Text));
			}
			else
			{
				CurrentUser.BookedJob.JobLegs.StockActions.ApplyAction(
					(StockActionType)int.Parse(rblAction.Value.ToString()),
					CurrentUser.BookedJob.JobLegs.GetByID(new Guid(cboPick.Value.ToString())),
					Lookups.GetLookupTypeValue(new Guid(cboStockType.Value.ToString())),
					cboConsignment.Text,
					Guid.Empty, // default site
					new stockItems(),
					int.Parse(txtNumberOfItems.Text),
					txtDescription.Text,
					txtClientNumber.Text,
					new Guid(cboCategory.Value.ToString()),
					int.Parse(txtNumberOfItems.Text),
					decimal.Parse(txtHeigth.Text),
					decimal.Parse(txtWidth.Text),
					decimal.Parse(txtLength.Text),
					decimal.Parse(txtWeigth.Text));
				// The single-action path returns null, so only the combined path gives callers a
				// stockActions result.
				return null;
			}
		}
	}
}
