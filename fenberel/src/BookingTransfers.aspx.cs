/*
 * Runs a four-step wizard for booking an airport transfer. Page_Load reloads all transfers on
 * every request, stores them in ViewState and builds a card for each transfer that has charges,
 * with a Book Now button for each region. A charge is picked either by a Book Now button or by the
 * postcode validator, and both store it in ViewState as selectedChargeType and selectedTransfer.
 * rblTransferType_SelectedIndexChanged reads that pair to draw the price breakdown and runs after
 * most postbacks. On step index 2, Next builds and saves a job whose result is kept in the session
 * through CurrentUser.BookedJob, and Finish posts that job to the payment provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using TransportEntities;
using TransportProcesses;
using System.Drawing;
using AjaxControlToolkit ;
using System.Configuration ;
using System.Web.Configuration;

namespace fenberel
{
    public partial class BookingTransfers : System.Web.UI.Page
    {
        /// <summary>
        /// Built for each page instance from the "ConnectionString" connection string. Page_Load
        /// uses it to read the transfers and btnBook_Click uses it to save the job.
        /// </summary>
        JobManager jobManager = new JobManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

        /// <summary>
        /// Handles every dynamically created Book Now button. The loops do not stop at a match, so
        /// if several charges carry the button's Id, each match repeats these steps and the last
        /// one wins.
        /// </summary>
        private void btnBookNow_Click(object sender, EventArgs e)
        {
            // Page_Load fills this entry on every request, and it runs before postback click
            // events, so the list is present here.
            List<transfer> transfers = (ViewState["transfers"] as List<transfer>);
            foreach(transfer t in transfers)
            {
                foreach (chargeType c in t.ChargeTypes)
                {
                    // CommandArgument holds the charge Id as text. new Guid throws FormatException
                    // if the text is not a GUID.
                    if (new Guid((sender as Button).CommandArgument) == c.Id)
                    {
                        ViewState["selectedChargeType"] = c;
                        ViewState["selectedTransfer"] = t;
                        // The vehicle list is bound first because the totals below are filtered by
                        // ddlVehicles.SelectedValue.
                        this.loadVehicles(c.Region,t);
                        this.rblTransferType_SelectedIndexChanged(sender, e);
                        // WizardSteps[1] is the second step, Step2, where the vehicle, times and
                        // flights are chosen.
                        wiz.MoveTo(wiz.WizardSteps[1]);
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the totals for the newly chosen vehicle type.
        /// </summary>
        protected void ddlVehicles_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.rblTransferType_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Recomputes the price breakdown for the stored charge type and transfer. It does nothing
        /// until both have been chosen by btnBookNow_Click or by the postcode validator.
        /// </summary>
        protected void rblTransferType_SelectedIndexChanged(object sender, EventArgs e)
        {
            chargeType selectedCharge = (ViewState["selectedChargeType"] as chargeType);
            transfer selectedTransfer = (ViewState["selectedTransfer"] as transfer);
            if (selectedCharge != null && selectedTransfer != null)
            {
                // "To Airport" means pickup at the customer's site, so the action becomes
                // CollectAtSite. Any other text gives CollectAtAirport. The change is written onto
                // the charge object read from ViewState.
                if (rblTransferType.SelectedItem.Text == "To Airport")
                    selectedCharge.Action = StockActionType.CollectAtSite.ToString();
                else
                    selectedCharge.Action = StockActionType.CollectAtAirport.ToString();


                // Example: the region has a CollectAtSite charge of 30 and a CollectAtAirport
                // charge of 35 for the chosen vehicle. One way To Airport totals 30, and with
                // Return ticked both match and the total is 65. The Action test is a
                // case-sensitive string comparison.
                decimal totalCost = 0;
                foreach (chargeType c in selectedTransfer.ChargeTypes)
                {
                    if (
                        c.Region.Id == selectedCharge.Region.Id &&
                        (c.Action == selectedCharge.Action || cbReturn.Checked) &&
                        c.VehicleTypeId.Id.ToString() == ddlVehicles.SelectedValue && !c.Deleted)
                    {
                        // Adds one line per matching charge, "CostType: cost", formatted as
                        // currency in cache.MyCultureInfo.
                        HtmlGenericControl tsub = new HtmlGenericControl("DIV");
                        tsub.InnerText = c.CostType.Name + ": " + c.Cost.ToString("c", cache.MyCultureInfo);
                        tsub.Attributes.Add("class", "charge");
                        this.divTotals.Controls.Add(tsub);

                        totalCost = decimal.Add(totalCost, c.Cost);
                    }
                }

                // The return flight number and city are required only while Return is ticked.
                this.RequiredFieldValidatorReturnFlightNumber.Enabled = cbReturn.Checked;
                this.RequiredFieldValidatorReturnCity.Enabled = cbReturn.Checked;

                HtmlGenericControl t = new HtmlGenericControl("DIV");
                t.InnerText = "Total: " + totalCost.ToString("c", cache.MyCultureInfo);
                t.Attributes.Add("class", "charge");
                this.divTotals.Controls.Add(t);

                 
                // Shows the transfer's name and its address, with each line break rendered as
                // <br>.
                divLocation.InnerHtml = selectedTransfer.Name + "<br>";
                divLocation.InnerHtml += selectedTransfer.Address.FullAddress.Replace(Environment.NewLine, "<br>");
            }
        }

        /// <summary>
        /// Builds a list of the distinct vehicle types offered in region l for transfer t. A type
        /// is added only while vts.ById returns a fresh entry (another Id), which means the type is
        /// not yet in the list (a fresh vehicleType's Description is "", never null).
        /// </summary>
        private void loadVehicles(lookup l, transfer t)
        {
            // Starts empty, so the first charge of each vehicle type in the region is added and
            // later charges of that type are skipped.
            vehicleTypes vts = new vehicleTypes();
            foreach (chargeType c in t.ChargeTypes)
            {
                if (c.Region.Id == l.Id &&
                     vts.ById(c.VehicleTypeId.Id).Id != c.VehicleTypeId.Id &&
                    !c.Deleted) vts.Add(cache.VehicleTypes.ById(c.VehicleTypeId.Id));
            }
            // DataValueField "Id" and DataTextField "Description" are set in Page_Load, which runs
            // before every caller of this method.
            ddlVehicles.DataSource = vts;
            ddlVehicles.DataBind();
        }

        /// <summary>
        /// Runs on every request, postbacks included. The transfer cards and their buttons are
        /// rebuilt each time because dynamically added controls must exist again for their Click
        /// events to fire.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Setting Page.Culture also sets the culture that the unqualified DateTime.Parse calls
            // use when reading the dates.
            this.Page.Culture = cache.MyCultureInfo.Name;
            ViewState["transfers"] = jobManager.GetTransfers();
            ddlVehicles.DataValueField = "Id";
            ddlVehicles.DataTextField = "Description";
            // The transfer list is bound only while it is empty, on the first request. On
            // postbacks its items and selection come back from view state.
            if (DropDownListTransfers.Items.Count == 0)
            {
                DropDownListTransfers.DataValueField = "AddressId";
                DropDownListTransfers.DataTextField = "Name";
                DropDownListTransfers.DataSource = (ViewState["transfers"] as List<transfer>);
                DropDownListTransfers.DataBind();
            }

            // When the session already holds a booked job, its legs are listed in GridViewLegs.
            if (Classes.CurrentUser.BookedJob != null)
            {
                GridViewLegs.DataSource = Classes.CurrentUser.BookedJob.JobLegs;
                GridViewLegs.DataBind();
            }

            // Shows the advance-booking hours from ADV_BK_HRS, or "0" if it has no value.
            cvDate.ErrorMessage = String.Format("Bookings must be {0} hours in advance.", cache.AppInfo.GetByValueName(applicaionInfos.ADV_BK_HRS, "0").AppIntValue.ToString());

            List<transfer> transfers = (ViewState["transfers"] as List<transfer>);
            foreach (transfer t in transfers)
            {
                // A transfer whose charges are all deleted gets no card.
                if(t.ChargeTypes.NotDeleted.Count > 0)
                {
                // Sorts in place with CostOrder, the same ordering the postcode validator applies.
                // The order decides which charge of each region is shown first, with the "From"
                // price.
                IComparer myComparer = new CostOrder();
                t.ChargeTypes.Sort(0, t.ChargeTypes.Count, myComparer);

                HtmlGenericControl divTransfer = new HtmlGenericControl("DIV");
                HtmlGenericControl divTransferHeader = new HtmlGenericControl("DIV");
                divTransferHeader.InnerText = t.Name;
                divTransferHeader.Attributes.Add("class", "jobheader");
                divTransfer.Controls.Add(divTransferHeader);
                divTransfer.Attributes.Add("class", "job");

                HtmlGenericControl divrow = new HtmlGenericControl("DIV");
                divrow.Attributes.Add("style", "padding-bottom:20px;float:left;");
                divrow.Controls.Add(divTransfer );
                divTransfers.Controls.Add(divrow);

                // Holds one charge per region already shown, so each region appears only once per
                // transfer.
                chargeTypes processedRegions = new chargeTypes();
                foreach (chargeType c in t.ChargeTypes)
                {
                    // Enum.Parse ignores case and throws ArgumentException when Action is not a
                    // StockActionType name. Only CollectAtSite charges produce a card.
                    if (!c.Deleted && (StockActionType)Enum.Parse(typeof(StockActionType), c.Action, true) == StockActionType.CollectAtSite && processedRegions.GetByRegion(c.Region).Count == 0)
                    {
                        processedRegions.Add(c);
                        HtmlGenericControl dic = new HtmlGenericControl("DIV");

                        dic.InnerText = c.Description;
                        dic.Attributes.Add("runat", "server");
                        dic.Attributes.Add("class", "jobleg");

                        HtmlGenericControl dic1 = new HtmlGenericControl("DIV");
                        // The card shows "From" followed by this charge's cost in the site's
                        // currency format.
                        dic1.InnerHtml = "<font style='font-size:10px;'>From</font><br>" + c.Cost.ToString("c", cache.MyCultureInfo);
                        dic1.Attributes.Add("class", "charge");
                        dic.Controls.Add(dic1);

                        Button mb = new Button();
                        // The button ID is the charge Id, which keeps it the same across postbacks
                        // so the event is routed back to btnBookNow_Click.
                        mb.ID = c.Id.ToString();
                        mb.Click += new EventHandler(btnBookNow_Click);
                        mb.Text = "Book Now";
                        mb.CommandArgument = c.Id.ToString();


                        // Giving the card and popup IDs from the charge Id makes them distinct and
                        // lets the HoverMenuExtender find them.
                        dic.ID = "dicCharge" + c.Id.ToString();

                        HtmlGenericControl l = new HtmlGenericControl("DIV");
                        l.InnerHtml = "<h1>Valid Postcodes</h1>";
                        // Lists each non-deleted postcode of the region, with underscores shown as
                        // spaces and each entry followed by ", ".
                        foreach (lookupItem li in c.Region.Items)
                        {
                            if (!li.Deleted)
                            {
                                l.InnerHtml = l.InnerHtml + li.Description.Replace('_', ' ') + ", ";
                            }
                        }

                        l.Attributes.Add("runat", "server");
                        l.Attributes.Add("class", "chargePostcodes");
                        l.ID = "label" + c.Id.ToString();
                        // The Book Now button sits inside the hover popup.
                        l.Controls.Add(mb);
                        dic.Controls.Add(l);

                        dic.Attributes.Add("runat", "server");
                        // Clicking anywhere on the card clicks the button through its client ID.
                        // This depends on the button rendering with the prefix
                        // ctl00_ContentPlaceHolder1_wiz_, so changing the naming containers above
                        // it breaks the link.
                        dic.Attributes.Add("onclick", string.Format("javascript:$get('ctl00_ContentPlaceHolder1_wiz_{0}').click();", mb.ID));
                       
                        divTransfer.Controls.Add(dic);

                        // Shows the postcode popup to the right of the card while the pointer is
                        // over it.
                        HoverMenuExtender ce = new HoverMenuExtender();
                        ce.TargetControlID = dic.ID;
                        ce.PopupControlID = l.ID;
                        ce.PopupPosition = HoverMenuPopupPosition.Right;

                        dic.Controls.Add(ce);
                    }
                }


                // The transfer's Id becomes the card ID, and it must be set before TargetControlID
                // refers to it. The extender goes into divTransfers next to the card.
                RoundedCornersExtender rc1 = new RoundedCornersExtender();
                divTransfer.ID = t.Id.ToString();
                rc1.Color = System.Drawing.Color.Gray;
                rc1.TargetControlID = divTransfer.ID;

                rc1.BorderColor = System.Drawing.Color.Gray;

                divTransfers.Controls.Add(rc1);
                 
                }
            }
            
        }

        /// <summary>
        /// Called from wiz_NextButtonClick at step index 2. Legs are added in travel order. To
        /// Airport gives a pickup at the customer's address, then the airport, plus airport-to-home
        /// legs for a return. The other direction reverses this.
        /// </summary>
        protected void btnBook_Click(object sender, EventArgs e)
        {
            // Both values must come from an earlier selection. They are used below without a null
            // check.
            chargeType selectedCharge = ViewState["selectedChargeType"] as chargeType;
            transfer selectedTransfer = ViewState["selectedTransfer"] as transfer;

            job j = new job();


            if (rblTransferType.SelectedValue == "To Airport")
            {
                jobLeg l1 = j.AddNewLeg();

                stockAction sa1 = new stockAction();
                l1.PhoneNumber = txtMobile.Text;
                l1.Email = txtEmail.Text;
                l1.Address.Copy(ucAddress.GetAddress(), true);
                // Parses "date hour:minute" in the page culture. cvDate has already rejected text
                // that does not parse.
                l1.DateTime = DateTime.Parse(String.Format("{0} {1}:{2}", txtLegDate.Text, ddlLegHour.Text, ddlLegMinute.Text));

                sa1.Action = StockActionType.CollectAtSite;
                sa1.Job = l1.Job;
                sa1.JobLegID = l1.Id;
                l1.StockActions.Add(sa1);

                // Uses the same filter as the price breakdown, and every matching charge is
                // attached to the first leg only.
                foreach (chargeType c in selectedTransfer.ChargeTypes)
                {
                    if (c.Region.Id == selectedCharge.Region.Id &&
                        (c.Action == selectedCharge.Action || cbReturn.Checked) &&
                        c.VehicleTypeId.Id.ToString() == ddlVehicles.SelectedValue && !c.Deleted)
                    {

                        charge chg = new charge();
                        chg.JobID = j.Id;
                        chg.JobLegID = l1.Id;
                        chg.Type = c.CostType;
                        chg.Cost = c.Cost;
                        l1.Charges.Add(chg);
                    }
                }


                // The airport leg takes the same date and time as the pickup leg.
                jobLeg l2 = j.AddNewLeg();
                l2.LegReference = txtFlightNumber.Text;
                l2.SiteReference = txtDepartCity.Text;
                l2.Address.Copy(selectedTransfer.Address, true);
                l2.DateTime = DateTime.Parse(String.Format("{0} {1}:{2}", txtLegDate.Text, ddlLegHour.Text, ddlLegMinute.Text));
                stockAction sa2 = new stockAction();
                sa2.Action = StockActionType.CollectAtAirport;
                sa2.Job = l2.Job;
                sa2.JobLegID = l2.Id;

                l2.StockActions.Add(sa2);
                if (cbReturn.Checked)
                {
                    jobLeg l3 = j.AddNewLeg();
                    l3.LegReference = txtReturnFlightNumber.Text;
                    l3.SiteReference = txtDepartCityReturn.Text;
                    l3.Address.Copy(selectedTransfer.Address, true);
                    l3.DateTime = DateTime.Parse(String.Format("{0} {1}:{2}", txtReturnDate.Text, ddlReturnHour.Text, ddlReturnMinute.Text));
                    // Also sets Date from the return date alone, which is midnight of that day.
                    l3.Date = DateTime.Parse(txtReturnDate.Text);

                    stockAction sa3 = new stockAction();
                    sa3.Action = StockActionType.CollectAtAirport;
                    sa3.Job = l3.Job;
                    sa3.JobLegID = l3.Id;

                    l3.StockActions.Add(sa3);

                    jobLeg l4 = j.AddNewLeg();
                    l4.Address.Copy(ucAddress.GetAddress(), true);
                    l4.DateTime = DateTime.Parse(String.Format("{0} {1}:{2}", txtReturnDate.Text, ddlReturnHour.Text, ddlReturnMinute.Text));

                    stockAction sa4 = new stockAction();
                    sa4.Action = StockActionType.CollectAtSite;
                    sa4.Job = l4.Job;
                    sa4.JobLegID = l4.Id;

                    l4.StockActions.Add(sa4);
                }
            }
            else
            {
                jobLeg l1b = j.AddNewLeg();
                l1b.LegReference = txtFlightNumber.Text;
                l1b.SiteReference = txtDepartCity.Text;
                l1b.PhoneNumber = txtMobile.Text;
                l1b.Email = txtEmail.Text;

                l1b.Address.Copy(selectedTransfer.Address, true);
                l1b.DateTime = DateTime.Parse(String.Format("{0} {1}:{2}", txtLegDate.Text, ddlLegHour.Text, ddlLegMinute.Text));

                stockAction sa2 = new stockAction();
                sa2.Action = StockActionType.CollectAtAirport;
                sa2.Job = l1b.Job;
                sa2.JobLegID = l1b.Id;

                l1b.StockActions.Add(sa2);

                foreach (chargeType c in selectedTransfer.ChargeTypes)
                {
                    if (c.Region.Id == selectedCharge.Region.Id &&
                        (c.Action == selectedCharge.Action || cbReturn.Checked) &&
                        c.VehicleTypeId.Id.ToString() == ddlVehicles.SelectedValue && !c.Deleted)
                    {

                        charge chg = new charge();
                        chg.JobID = j.Id;
                        chg.JobLegID = l1b.Id;
                        chg.Type = c.CostType;
                        chg.Cost = c.Cost;
                        l1b.Charges.Add(chg);
                    }
                }



                jobLeg l2 = j.AddNewLeg();
                l2.Address.Copy(ucAddress.GetAddress(), true);
                l2.DateTime = DateTime.Parse(String.Format("{0} {1}:{2}", txtLegDate.Text, ddlLegHour.Text, ddlLegMinute.Text));

                stockAction sa5 = new stockAction();
                sa5.Action = StockActionType.CollectAtSite;
                sa5.Job = l2.Job;
                sa5.JobLegID = l2.Id;

                l2.StockActions.Add(sa5);

                if (cbReturn.Checked)
                {


                    jobLeg l3 = j.AddNewLeg();
                    l3.Address.Copy(ucAddress.GetAddress(), true);
                    l3.DateTime = DateTime.Parse(String.Format("{0} {1}:{2}", txtReturnDate.Text, ddlReturnHour.Text, ddlReturnMinute.Text));


                    stockAction sa6 = new stockAction();
                    sa6.Action = StockActionType.CollectAtSite;
                    sa6.Job = l3.Job;
                    sa6.JobLegID = l3.Id;

                    l3.StockActions.Add(sa6);

                    jobLeg l4 = j.AddNewLeg();
                    l4.LegReference = txtReturnFlightNumber.Text;
                    l4.SiteReference = txtDepartCityReturn.Text;
                    l4.Address.Copy(selectedTransfer.Address, true);

                    l4.DateTime = DateTime.Parse(String.Format("{0} {1}:{2}", txtReturnDate.Text, ddlReturnHour.Text, ddlReturnMinute.Text));
                    l4.Date = DateTime.Parse(txtReturnDate.Text);

                    stockAction sa = new stockAction();
                    sa.Action = StockActionType.CollectAtAirport;
                    sa.Job = l4.Job;
                    sa.JobLegID = l4.Id;

                    l4.StockActions.Add(sa);
                }
            }

            // The vehicle comes from the drop-down. new Guid throws if nothing is selected.
            j.VehicleType = cache.VehicleTypes.ById(new Guid(ddlVehicles.SelectedValue));
            j.JobName = txtName.Text;
            j.JobState = JobState.WebBooking;

            // A note is added only when the text is longer than one character, so a single
            // character is ignored.
            if (txtSpecial.Text.Length > 1)
            {
                note n = new note(j, j);
                n.NoteText = String.Format("***SPECIAL INSTRUCTION*** {0}", txtSpecial.Text);
                n.NoteType = NoteType.Client;
                j.Notes.Add(n);
            }


            // Builds the reference from the JOB_REF counter, using "1" if it has no value, then
            // saves the counter plus one. Example: a value of "41" gives Ref "WEB41" and stores
            // "42". int.Parse throws if the stored value is not a whole number.
            ConfigManager cm = new TransportProcesses.ConfigManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            applicationInfo jobRef =  cm.GetAppData(null, applicaionInfos.JOB_REF).GetByValueName(applicaionInfos.JOB_REF,"1");
            j.Ref = "WEB" + jobRef.AppValue;
            jobRef.AppValue = (int.Parse(jobRef.AppValue) + 1).ToString();
            cm.SaveAppData(jobRef);



            // Rebuilds the job from the tables that Save returns and keeps it in the session,
            // where Page_Load and wiz_FinishButtonClick read it.
            Classes.CurrentUser.BookedJob = new job(jobManager.Save(j).Tables);
             
            GridViewLegs.DataSource = Classes.CurrentUser.BookedJob.JobLegs;
            GridViewLegs.DataBind();

        }

        /// <summary>
        /// Validate runs every validator on the page. Step 0 rebinds the vehicles for the charge
        /// chosen by postcode, and step 2 saves the booking. On failure the move is cancelled. The
        /// totals are redrawn in every case because their dynamically added lines do not survive a
        /// postback.
        /// </summary>
        protected void wiz_NextButtonClick(object sender, WizardNavigationEventArgs e)
        {
            Validate();
            if (Page.IsValid)
            {
                switch (e.CurrentStepIndex)
                {
                    case 0:

                        chargeType selectedCharge = ViewState["selectedChargeType"] as chargeType;
                        transfer selectedTransfer = ViewState["selectedTransfer"] as transfer;

                        if (selectedCharge != null && selectedTransfer != null)
                        {
                            this.loadVehicles(selectedCharge.Region, selectedTransfer);
                        }
                        break;

                    case 1:
                        break;

                    case 2:
                        this.btnBook_Click(this, EventArgs.Empty);
                        break;

                    default:
                        break;
                }
                
            }
            else e.Cancel = true;

            this.rblTransferType_SelectedIndexChanged(sender, e);

        }

        /// <summary>
        /// Posts the booked job to the payment provider URL. testMode "100" is sent when
        /// PAYMENT_PROVIDER_TEST is "1", and "1" is also its default. A booked job must already be
        /// in the session.
        /// </summary>
        protected void wiz_FinishButtonClick(object sender, WizardNavigationEventArgs e)
        {
            Classes.RemotePost myremotepost = new Classes.RemotePost();
            if(cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_TEST, "1").AppValue == "1")
                myremotepost.Add("testMode", "100");
            myremotepost.Add("email", Classes.CurrentUser.BookedJob.JobLegs.FirstLeg.Email);
            myremotepost.Add("instId", cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_ID, "").AppValue);
            myremotepost.Add("cartId", Classes.CurrentUser.BookedJob.Id.ToString());

            // ClientNet is parsed as a currency string and written back as a plain number. For
            // example, "£65.00" in an en-GB culture becomes "65.00".
            myremotepost.Add("amount", decimal.Parse(Classes.CurrentUser.BookedJob.ClientNet, System.Globalization.NumberStyles.Currency, cache.MyCultureInfo).ToString(cache.MyCultureInfo));
            // Uses the configured currency, or "GBP" if none is set.
            myremotepost.Add("currency",  cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_CUR,"GBP").AppValue);
            myremotepost.Url = cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_URL, "").AppValue;
            myremotepost.Post();
        }

        /// <summary>
        /// The postcode is accepted when a region item that is not deleted, of a charge type that is
        /// not deleted, with its underscores removed, is a
        /// case-insensitive prefix of the text entered. For example, "SW_1" becomes "SW1" and
        /// matches "SW1A 2AA". The charge type that matched is stored as the selection. The break
        /// leaves only the charge type loop, so a later transfer with the same address Id can still
        /// overwrite the selection.
        /// </summary>
        protected void CustomValidatorPostcodeCost_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // Stays invalid unless some charge's postcode matches.
            args.IsValid = false;
            List<transfer> transfers = (ViewState["transfers"] as List<transfer>);
            foreach (transfer t in transfers)
            {
                if (t.Address.Id.ToString() == DropDownListTransfers.SelectedValue)
                {
                    foreach (chargeType c in t.ChargeTypes)
                    {
                        List<lookupItem> items = c.Region.Items;
                        // The length check keeps Substring within the entered text. Find returns
                        // the first matching item.
                        lookupItem li = items.Find(lupItem => !lupItem.Deleted && lupItem.Description.Replace("_", "").Length <= txtZip.Text.Length && txtZip.Text.Substring(0, lupItem.Description.Replace("_", "").Length).ToUpper() == lupItem.Description.ToUpper().Replace("_", ""));
                        if (li != null && !c.Deleted)
                        {
                            ViewState["selectedChargeType"] = c;
                            IComparer myComparer = new CostOrder();
                            t.ChargeTypes.Sort(0, t.ChargeTypes.Count, myComparer);
                            ViewState["selectedTransfer"] = t;
                            args.IsValid = true;
                            break;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Redraws the totals, whose lines are lost on each postback.
        /// </summary>
        protected void wiz_PreviousButtonClick(object sender, WizardNavigationEventArgs e)
        {
            this.rblTransferType_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Fails when the chosen time is earlier than now plus the advance hours, and when the date
        /// is empty or cannot be parsed (btnBook_Click parses it later without a check).
        /// </summary>
        protected void cvDate_ServerValidate(object source, ServerValidateEventArgs args)
        {
            DateTime d;
            // Example: with ADV_BK_HRS 24, at 10:00 on Monday a pickup at 09:00 on Tuesday fails
            // and one at 10:30 on Tuesday passes.
            if (!DateTime.TryParse(string.Format("{0} {1}:{2}", txtLegDate.Text, ddlLegHour.Text, ddlLegMinute.Text), out d) || d < DateTime.Now.AddHours(cache.AppInfo.GetByValueName(applicaionInfos.ADV_BK_HRS, "0").AppIntValue))
                args.IsValid = false;
        }

        /// <summary>
        /// The return must be strictly later than the outbound time. Equal times fail because
        /// CompareTo then returns 0, and either time failing to parse also fails.
        /// </summary>
        protected void cvDateReturn_ServerValidate(object source, ServerValidateEventArgs args)
        {
            DateTime d1, d2;
            if (!DateTime.TryParse(string.Format("{0} {1}:{2}", txtLegDate.Text, ddlLegHour.Text, ddlLegMinute.Text), out d1) || !DateTime.TryParse(string.Format("{0} {1}:{2}", txtReturnDate.Text, ddlReturnHour.Text, ddlReturnMinute.Text), out d2) || d2.CompareTo(d1) != 1) args.IsValid = false;
        }
    }
}
