/*
 * Runs the booking form for a logged-in user. The job being edited lives in CurrentUser.BookedJob,
 * and every handler and both static script methods read and change that one object between
 * postbacks. Page_Load reloads the client's charge types and addresses, then creates or loads the
 * job and binds it into the lists and grids. The grids fetch their rows in BeforePerformDataSelect
 * handlers, and the row-prepared handlers write a script call into each row's buttons. Changing
 * the vehicle or service rebinds the rate grid, and the stock popup fills its lists, applies a
 * stock action and saves. Completing the booking saves the job, then either posts a payment form
 * or mails a confirmation and redirects.
 */
namespace fenberel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Web.Security;
    using System.Net.Mail;
    using System.Globalization;
    using System.Text;
    using DevExpress.Web.ASPxEditors;
    using DevExpress.Web.ASPxGridView;
    using TransportEntities;
    using TransportProcesses;
    using fenberel.Classes;
    
    using System.Web.Services;
    using System.Web.Script.Services;

    public partial class NewBooking : System.Web.UI.Page
    {       

        /// <summary>
        /// Setup runs only on the first GET. Later postbacks depend on BookedJob in CurrentUser and
        /// on control state already held by the page.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (CurrentUser.Login == null)
            {
                // Response.End stops the request, so nothing below runs for a visitor without a
                // login.
                FormsAuthentication.RedirectToLoginPage();
                Response.End();
            }
            else if (!IsPostBack)
            {
                // Reloads the stored client on each first load so the session user's ChargeTypes
                // and Addresses match the store. bindVehicles, AddLocation, the rate grid and the
                // home-address button all read these collections.
                client me = new ClientManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).LoadClient(CurrentUser.Login.User.Id);
                CurrentUser.Login.User.ChargeTypes = me.ChargeTypes;
                CurrentUser.Login.User.Addresses = me.Addresses;
                // A draft job from an earlier visit is kept unless New=1 is passed. A fresh draft
                // is made only when there is none or New=1 is given.
                if (CurrentUser.BookedJob == null || Request.QueryString["New"] == "1")
                {
                    CurrentUser.BookedJob = new job();
                    CurrentUser.BookedJob.JobState = JobState.Draft;

                    // Two legs are added so a new job starts with one pickup row and one dropoff
                    // row. ASPxGridViewJob_HtmlRowPrepared labels the last leg as the dropoff and
                    // every earlier leg as a pickup.
                    CurrentUser.BookedJob.JobLegs.AddNewLeg(CurrentUser.BookedJob);
                    CurrentUser.BookedJob.JobLegs.AddNewLeg(CurrentUser.BookedJob);

                    CurrentUser.BookedJob.Client = CurrentUser.Login.User;
                }

                // An id in the query string must be Guid text, or new Guid throws FormatException.
                // If the check below fails, the job kept or created above stays in the session.
                if (Request.QueryString["id"] != null)
                {
                    job j = new JobManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).Load(new Guid(Request.QueryString["id"]));
                    // A client opens only his own jobs, those that his bookings list shows.
                    user u = CurrentUser.Login.User;
                    // Users who are neither Client nor AgencyClient pass both clauses. A Client
                    // must be the job's client, and an AgencyClient must be the job's contact.
                    if ((u.PersonType != PersonType.Client || j.Client.Id == u.Id) && (u.PersonType != PersonType.AgencyClient || j.Contact.Id == u.Id))
                        CurrentUser.BookedJob = j;
                }

                ((home)Master).SetClientNavVisibility(true);

                if (CurrentUser.BookedJob != null)
                    bindJob();

                // Complete is offered only while the job is Draft or OnHold, the states from which
                // BtnComplete_Click can save and pay.
                ASPxButtonCompalte.Visible = CurrentUser.BookedJob.JobState == JobState.Draft || CurrentUser.BookedJob.JobState == JobState.OnHold;
                
                // The Stock column is shown only when the WEBSITE_MODE setting's integer value is
                // 1. The lookup is called with "0" as its second argument.
                this.ASPxGridViewJob.Columns["Stock"].Visible = cache.AppInfo.GetByValueName("WEBSITE_MODE", "0").AppIntValue == 1;

            }
        }

        /// <summary>
        /// Copies the job's header fields into labels, then binds the controls. The service and
        /// vehicle lists get a DataSource here. The job, notes and rate grids take their rows from
        /// their BeforePerformDataSelect handlers when DataBind runs.
        /// </summary>
        private void bindJob()
        {
            ASPxRadioButtonListService.DataSource = cache.Lookups.GetLookupTypeValues(lookupTypes.Delivery_Service);

            this.btnAdmin.Visible = (CurrentUser.Login != null && CurrentUser.Login.User.Administrator);

            lblStatus.Text = CurrentUser.BookedJob.JobState.ToString();
            imgStatus.ImageUrl = CurrentUser.GetProgressImageName(CurrentUser.BookedJob.JobProgressState);

            lblRef.Text       = CurrentUser.BookedJob.Ref;
            ASPxLabelTotal.Text   = CurrentUser.BookedJob.ClientNet;
            ASPxTextBoxCREF.Text = CurrentUser.BookedJob.CRef;

            // bindVehicles is called before the service list is bound, and it sets and binds the
            // vehicle list itself.
            bindVehicles();
            
            // The value is given as Id text, the same form
            // ASPxRadioButtonListService_SelectedIndexChanged parses back with new Guid.
            ASPxRadioButtonListService.Value = CurrentUser.BookedJob.DeliveryService.Id.ToString();

            
            ASPxRadioButtonListService.DataBind();
            ASPxGridViewJob.DataBind();
            ASPxGridViewNotes.DataBind();
            ASPxGridViewChargeTypes.DataBind();
                        
        }

        /// <summary>
        /// Offers a non-deleted vehicle type only when at least one rate exists for it. Rates come
        /// first from the logged-in user and, if the user has none for that type, from the cash
        /// user. Example: the user has van rates, the cash user has van and bike rates, and nobody
        /// has car rates. Van is offered through the user, bike through the cash-user fallback, and
        /// car is left out.
        /// </summary>
        private void bindVehicles()
        {
            vehicleTypes vts = new vehicleTypes();
            chargeTypes chRates = new chargeTypes();

            foreach (vehicleType vt in cache.VehicleTypes)
            {
                if (!vt.Deleted)
                {
                    if (CurrentUser.Login != null)
                    {
                        foreach (chargeType ct in CurrentUser.Login.User.ChargeTypes.NotDeleted.GetByVehicleType(vt.Id))
                        {
                            chRates.Add(ct);
                        }
                    }

                    // chRates collects rates for every vehicle type in the loop, so it must be
                    // filtered by vt.Id to test this type alone.
                    if (chRates.GetByVehicleType(vt.Id).Count == 0 && CurrentUser.CashUser != null)
                    {
                        // The cash user's rates are filtered by vehicle before NotDeleted, the
                        // reverse of the user's order above. Both give the non-deleted rates for
                        // this vehicle.
                        foreach (chargeType ct in CurrentUser.CashUser.ChargeTypes.GetByVehicleType(vt.Id).NotDeleted)
                        {
                            chRates.Add(ct);
                        }
                    }

                    if (chRates.GetByVehicleType(vt.Id).Count > 0)
                        vts.Add(vt);

                }
            }

            // The vehicle image is set only when looking up the job's vehicle in the offered list
            // gives back the same Id. The image comes from signature.aspx with type=2 and the
            // vehicle Id.
            if (vts.ById(CurrentUser.BookedJob.VehicleType.Id).Id == CurrentUser.BookedJob.VehicleType.Id)
                ImgVehicle.Src = string.Format("signature.aspx?type=2&id={0}", CurrentUser.BookedJob.VehicleType.Id.ToString());


            ASPxRadioButtonListVehicles.DataSource = vts;
            // The job's vehicle Id is selected whether or not that type made it into the offered
            // list.
            ASPxRadioButtonListVehicles.Value = CurrentUser.BookedJob.VehicleType.Id.ToString();
            

            ASPxRadioButtonListVehicles.DataBind();

        }

        /// <summary>
        /// Prepares text for a single-quoted JavaScript string. Backslashes are doubled first, then
        /// each single quote gets a backslash. Doing quotes first would double the backslash just
        /// added. Example: O'Brien\ becomes O\'Brien\\. A null value is returned as null, which
        /// string.Format writes as empty text.
        /// </summary>
        private static string EscapeJs(string value)
        {
            if (value == null) return value;
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        protected void ASPxGridViewAddressBook_HtmlRowPrepared(object sender, ASPxGridViewTableRowEventArgs e)
        {
            // The row key is an address book entry's Guid. The entry is read from
            // CurrentUser.AddressBook, which btnAddressBook_Click fills before binding this grid.
            ASPxButton btnField = this.ASPxGridViewAddressBook.FindRowCellTemplateControl(e.VisibleIndex, ASPxGridViewJob.Columns["Select"] as GridViewDataColumn, "btnSelectAddressBook") as ASPxButton;

            if (btnField == null) return;
            
            // The Select button hides the popup, sets the new-address flag and passes the entry's
            // long address, X and Y to AddCurrentAddress. Newlines become spaces before escaping,
            // because a raw line break would end the script string.
            btnField.ClientSideEvents.Click = string.Format(
                    "function(s, e){{AddressBook.Hide(); SetNotifyNewAddress(1); AddCurrentAddress('{0}', '{1}','{2}');}}",
                    EscapeJs(CurrentUser.AddressBook.GetByID(new Guid(e.KeyValue.ToString())).LongAddress.Replace(Environment.NewLine, " ")),
                    CurrentUser.AddressBook.GetByID(new Guid(e.KeyValue.ToString())).X.ToString(),
                    CurrentUser.AddressBook.GetByID(new Guid(e.KeyValue.ToString())).Y.ToString()
            );
            
        }

        protected void ASPxGridViewCollectedItems_HtmlRowPrepared(object sender, ASPxGridViewTableRowEventArgs e)
        {
            // Rows with no ChkAdd checkbox are skipped.
            ASPxCheckBox chkField = this.ASPxGridViewCollectedItems.FindRowCellTemplateControl(e.VisibleIndex, ASPxGridViewJob.Columns["Select"] as GridViewDataColumn, "ChkAdd") as ASPxCheckBox;

            if (chkField == null) return;

            // A checkbox change sends "key;checked" through callback1, for example "<item
            // guid>;true". ASPxCallback1_Callback splits this on ';'.
            chkField.ClientSideEvents.CheckedChanged = string.Format(
                    "function (s, e) {{ callback1.PerformCallback('{0}' + ';' + s.GetChecked()); }}",
                    e.KeyValue);

        }

        /// <summary>
        /// Sets each checkbox from the item's Selected field, so ticks recorded through callbacks
        /// appear again after the grid rebinds.
        /// </summary>
        protected void chkboxControl_Init(object sender, EventArgs e)
        {
            ASPxCheckBox chk = sender as ASPxCheckBox;
            GridViewDataItemTemplateContainer container = chk.NamingContainer as GridViewDataItemTemplateContainer;
            chk.Checked = Convert.ToBoolean(DataBinder.Eval(container.DataItem, "Selected"));

        }

        /// <summary>
        /// ss[0] is an undelivered item's Guid and ss[1] is the client's GetChecked result.
        /// bool.Parse accepts "true" and "false" in any letter case. Only the in-memory item
        /// changes; nothing is saved here.
        /// </summary>
        protected void ASPxCallback1_Callback(object source, DevExpress.Web.ASPxCallback.CallbackEventArgs e)
        {
            string[] ss = e.Parameter.Split(';');
            
            CurrentUser.BookedJob.GetUndeliveredItems().GetByID(new Guid(ss[0])).Selected = bool.Parse(ss[1]);
                        
        }

        /// <summary>
        /// For each leg row, sets up the home-address, find-postcode and address-book buttons,
        /// gives the postcode box a unique client name, and fills the detail labels. e.KeyValue is
        /// the leg's Guid. Rows without btnMyAddress are left untouched.
        /// </summary>
        protected void ASPxGridViewJob_HtmlRowPrepared(object sender, ASPxGridViewTableRowEventArgs e)
        {
            if (CurrentUser.BookedJob == null) return;

            ASPxButton btnField = this.ASPxGridViewJob.FindRowCellTemplateControl(e.VisibleIndex, ASPxGridViewJob.Columns["Search"] as GridViewDataColumn, "btnMyAddress") as ASPxButton;
            
            if (btnField == null) return;

            ASPxButton btnFindField = this.ASPxGridViewJob.FindRowCellTemplateControl(e.VisibleIndex, ASPxGridViewJob.Columns["Search"] as GridViewDataColumn, "btnFindAddress") as ASPxButton;

            ASPxButton btnBookField = this.ASPxGridViewJob.FindRowCellTemplateControl(e.VisibleIndex, ASPxGridViewJob.Columns["Search"] as GridViewDataColumn, "btnAddressBook") as ASPxButton;

            ASPxButton btnShowEdit = this.ASPxGridViewJob.FindRowCellTemplateControl(e.VisibleIndex, ASPxGridViewJob.Columns["Search"] as GridViewDataColumn, "ASPxButtonEdit") as ASPxButton;
            
            ASPxTextBox tbFindZip = this.ASPxGridViewJob.FindRowCellTemplateControl(e.VisibleIndex, ASPxGridViewJob.Columns["Search"] as GridViewDataColumn, "tbFindZip") as ASPxTextBox;

            // The home address comes from the Addresses that Page_Load copied onto the session
            // user.
            address myAddr = CurrentUser.Login.User.Addresses.GetAddressType(AddressType.Home.ToString());
           
            // The leg key is passed as the fourth argument so the script knows which leg receives
            // the home address.
            btnField.ClientSideEvents.Click = string.Format(
                "function(s, e){{ SetNotifyNewAddress(1);AddHomeAddress('{0}', '{1}','{2}','{3}');}}",
                EscapeJs(myAddr.LongAddress),
                myAddr.X.ToString(),
                myAddr.Y.ToString(),
                e.KeyValue.ToString()
            );

            // Each row's box gets its own client name from the row's visible index: row 1 gives
            // tbFindZip1. FindAddress receives the same index, so the script can pick that row's
            // box.
            tbFindZip.ClientInstanceName = string.Format("tbFindZip{0}", e.VisibleIndex.ToString());

            btnFindField.ClientSideEvents.Click = string.Format(
                "function(s, e){{ FindAddress('{0}', '{1}');}}",
                e.KeyValue.ToString(),
                e.VisibleIndex.ToString()
            );

            btnBookField.ClientSideEvents.Click = string.Format(
                "function(s, e){{ SetCurrentLeg('{0}');}}",
                e.KeyValue.ToString()
            );

            ASPxLabel lblInstruct = this.ASPxGridViewJob.FindRowCellTemplateControl(e.VisibleIndex, ASPxGridViewJob.Columns["Search"] as GridViewDataColumn, "ASPxLabelDetails") as ASPxLabel;

            if (lblInstruct == null) return;

            // Only the last leg is labelled Dropoff, and every other leg Pickup. With the two
            // default legs, the first row is the pickup and the second the dropoff.
            lblInstruct.Text = CurrentUser.BookedJob.JobLegs.GetByID(new Guid(e.KeyValue.ToString())).Id == CurrentUser.BookedJob.JobLegs.LastLeg.Id ? string.Format("Dropoff Details: {0}", CurrentUser.BookedJob.JobLegs.GetByID(new Guid(e.KeyValue.ToString())).Address.FullAddress) : string.Format("Pickup Details: {0}", CurrentUser.BookedJob.JobLegs.GetByID(new Guid(e.KeyValue.ToString())).Address.FullAddress);

            ASPxLabel lblDist = this.ASPxGridViewJob.FindRowCellTemplateControl(e.VisibleIndex, ASPxGridViewJob.Columns["Search"] as GridViewDataColumn, "ASPxLabelDist") as ASPxLabel;
            // Distance, time and cost are formatted with cache.MyCultureInfo, the culture
            // BtnComplete_Click also uses to parse the job total.
            lblDist.Text = string.Format("Distance: {0}", CurrentUser.BookedJob.JobLegs.GetByID(new Guid(e.KeyValue.ToString())).Distance.ToString(cache.MyCultureInfo));

            ASPxLabel lblTime = this.ASPxGridViewJob.FindRowCellTemplateControl(e.VisibleIndex, ASPxGridViewJob.Columns["Search"] as GridViewDataColumn, "ASPxLabeTime") as ASPxLabel;
            lblTime.Text = string.Format("Time: {0}", CurrentUser.BookedJob.JobLegs.GetByID(new Guid(e.KeyValue.ToString())).DateTime.ToString(cache.MyCultureInfo));

            ASPxLabel lblCost = this.ASPxGridViewJob.FindRowCellTemplateControl(e.VisibleIndex, ASPxGridViewJob.Columns["Search"] as GridViewDataColumn, "ASPxLabelCost") as ASPxLabel;
            lblCost.Text = string.Format("Cost: {0}", CurrentUser.BookedJob.JobLegs.GetByID(new Guid(e.KeyValue.ToString())).ClientLegCost.ToString(cache.MyCultureInfo));
        }

            /// <summary>
            /// Called from page script with every value as text. It works only on the session's
            /// BookedJob. If number is not an existing leg's Guid, a new leg is appended. Text that
            /// is not a Guid makes new Guid throw. X, Y and distance are converted with the current
            /// thread culture.
            /// </summary>
            [WebMethod, ScriptMethod]
            public static void AddLocation(string x, string y, string postcode, string number, string distance)
            {
    
                jobLeg jl = CurrentUser.BookedJob.JobLegs.GetByID(new Guid(number));

                if (jl == null)
                    jl = CurrentUser.BookedJob.AddNewLeg();

                jl.Address.X = Convert.ToDouble(x);
                jl.Address.Y = Convert.ToDouble(y);
                // The postcode text is stored in the address's Street field.
                jl.Address.Street = postcode;
                jl.Distance = Convert.ToDecimal(distance);

                // Unlike bindVehicles, rates from both the user and the cash user are added,
                // without a fallback. Both sets are limited to the job's vehicle type and delivery
                // service.
                chargeTypes chRates = new chargeTypes();
                
                   if (CurrentUser.Login != null)
                   {
                       foreach (chargeType ct in CurrentUser.Login.User.ChargeTypes.NotDeleted.GetByVehicleType(CurrentUser.BookedJob.VehicleType.Id).GetByService(CurrentUser.BookedJob.DeliveryService.Id))
                       {
                           chRates.Add(ct);
                       }
                   }
                   
                   if (CurrentUser.CashUser != null)
                   {
                       foreach (chargeType ct in CurrentUser.CashUser.ChargeTypes.NotDeleted.GetByVehicleType(CurrentUser.BookedJob.VehicleType.Id).GetByService(CurrentUser.BookedJob.DeliveryService.Id))
                       {
                           chRates.Add(ct);
                       }
                   }

                IComparer comparer = new CostOrder();

                // Rates are sorted with CostOrder before ApplyDistanceCosts prices the leg for the
                // job's client. The rate grid uses the same selection and sort.
                chRates.Sort(0, chRates.Count, comparer);

                jl.ApplyDistanceCosts(chRates, CurrentUser.BookedJob.Client);

            }

            [WebMethod, ScriptMethod]
            public static void DistanceFound(string distance)
            {
            }

            protected void ASPxGridViewcdStock_BeforePerformDataSelect(object sender, EventArgs e)
            {
                ASPxGridView ASPxGridViewcdStock = sender as ASPxGridView;
                // In each detail grid, the master row key is a leg Guid, looked up in the session
                // job's legs.
                ASPxGridViewcdStock.DataSource = CurrentUser.BookedJob.JobLegs.GetByID(new Guid(ASPxGridViewcdStock.GetMasterRowKeyValue().ToString())).StockActions;
            }

            protected void ASPxGridViewCharges_BeforePerformDataSelect(object sender, EventArgs e)
            {
                ASPxGridView ASPxGridViewCharges = sender as ASPxGridView;
                // Shows only the leg's non-deleted charges that belong to the job's client.
                ASPxGridViewCharges.DataSource = CurrentUser.BookedJob.JobLegs.GetByID(new Guid(ASPxGridViewCharges.GetMasterRowKeyValue().ToString())).Charges.GetByPersonId(CurrentUser.BookedJob.Client.Id).NotDeleted;
            }

            protected void ASPxGridViewNotes_BeforePerformDataSelect(object sender, EventArgs e)
            {
                ASPxGridView ASPxGridViewNotes = sender as ASPxGridView;
                ASPxGridViewNotes.DataSource = CurrentUser.BookedJob.Notes;
            }

            protected void ASPxGridViewJobs_BeforePerformDataSelect(object sender, EventArgs e)
            {
                ASPxGridView ASPxGridViewJob = sender as ASPxGridView;
                ASPxGridViewJob.DataSource = CurrentUser.BookedJob.JobLegs;
            }

            /// <summary>
            /// Builds the same combined, CostOrder-sorted rate list as AddLocation, so the grid
            /// shows the rates a leg is priced from. Vehicle and service changes rebind this grid
            /// to refresh it.
            /// </summary>
            protected void ASPxGridViewChargeTypes_BeforePerformDataSelect(object sender, EventArgs e)
            {
                ASPxGridView ASPxGridViewChargeTypes = sender as ASPxGridView;

                chargeTypes chRates = new chargeTypes();
                
                if (CurrentUser.Login != null)
                {
                    foreach (chargeType ct in CurrentUser.Login.User.ChargeTypes.NotDeleted.GetByVehicleType(CurrentUser.BookedJob.VehicleType.Id).GetByService(CurrentUser.BookedJob.DeliveryService.Id))
                    {
                        chRates.Add(ct);
                    }
                }
                
                if (CurrentUser.CashUser != null)
                {
                    foreach (chargeType ct in CurrentUser.CashUser.ChargeTypes.NotDeleted.GetByVehicleType(CurrentUser.BookedJob.VehicleType.Id).GetByService(CurrentUser.BookedJob.DeliveryService.Id))
                    {
                        chRates.Add(ct);
                    }
                }

                IComparer comparer = new CostOrder();

                chRates.Sort(0, chRates.Count, comparer);

                ASPxGridViewChargeTypes.DataSource = chRates;
            }

            protected void ASPxGridViewPod_BeforePerformDataSelect(object sender, EventArgs e)
            {
                ASPxGridView ASPxGridViePod = sender as ASPxGridView;
                ASPxGridViePod.DataSource = CurrentUser.BookedJob.JobLegs.GetByID(new Guid(ASPxGridViePod.GetMasterRowKeyValue().ToString())).PODs;
            }

            protected void ASPxGridViewItems_BeforePerformDataSelect(object sender, EventArgs e)
            {
                ASPxGridView ASPxGridViewItem = sender as ASPxGridView;
                // Here the master key is a stock action's Guid, searched across the stock actions
                // of every leg.
                ASPxGridViewItem.DataSource = CurrentUser.BookedJob.JobLegs.StockActions.GetByID(new Guid(ASPxGridViewItem.GetMasterRowKeyValue().ToString())).Items;
            }

            protected void btnMyAddress_Click(object sender, EventArgs e)
            {
                // CommandArgument carries the leg Guid. The home address is copied into the leg,
                // and the leg type is then set to Other.
                CurrentUser.BookedJob.JobLegs.GetByID(new Guid((sender as ASPxButton).CommandArgument)).Address.Copy(CurrentUser.Login.User.Addresses.GetAddressType(AddressType.Home.ToString()), true);
                CurrentUser.BookedJob.JobLegs.GetByID(new Guid((sender as ASPxButton).CommandArgument)).JobLegType = JobLegType.Other;
            }

            /// <summary>
            /// Maps a note's type to a status icon. A value that fails the cast, such as null,
            /// leaves Standard and shows complete.gif. Driver shows inprogress.gif. Any other type,
            /// including the Manual notes that btnSaveNote_Click adds, shows none.gif.
            /// </summary>
            protected string GetNoteTypeImageName(object dataValue)
            {
                NoteType nType = NoteType.Standard;

                try
                {
                    nType = (NoteType)dataValue;
                }
                catch { }

                switch (nType)
                {
                    case NoteType.Standard:
                        return "images/complete.gif";
                    case NoteType.Driver:
                        return "images/inprogress.gif";
                    default:
                        return "images/none.gif";
                }
            }

            /// <summary>
            /// The session job is replaced by a new job built from the tables Save returns. Code
            /// that reads BookedJob after this sees that new object, not the one edited before the
            /// save.
            /// </summary>
            private void saveJob()
            {
                //set the transport entity job to the persisted job returned
                CurrentUser.BookedJob = new TransportEntities.job(
                    new TransportProcesses.JobManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).Save(CurrentUser.BookedJob).Tables);
            }

            /// <summary>
            /// Builds a plain-text confirmation with one line per leg address, then the reference,
            /// vehicle and total. It goes to the user's email, with a blind copy to the sender, so
            /// mail.From must already be set when NewMessage returns. edit=1 in the query string
            /// switches the wording to an update.
            /// </summary>
            private void sendmail()
            {
                System.Net.Mail.MailMessage mail = SiteMail.NewMessage();

                mail.BodyEncoding = UTF8Encoding.UTF8;

                if (Request.QueryString["edit"] != "1")
                    mail.Body += "Thanks for your booking." + Environment.NewLine;
                else
                    mail.Body += "Thanks for your booking update." + Environment.NewLine;

                foreach (jobLeg jl in CurrentUser.BookedJob.JobLegs)
                {
                    mail.Body += jl.Address.FullAddress + Environment.NewLine;
                }

                mail.Body += "Our Reference: " + CurrentUser.BookedJob.Ref + Environment.NewLine;
                mail.Body += "Vehicle: " + CurrentUser.BookedJob.VehicleType.Description + Environment.NewLine;
                mail.Body += "Total cost: " + CurrentUser.BookedJob.ClientNet + Environment.NewLine;
      

                mail.To.Add(new MailAddress(CurrentUser.Login.User.Email));
                mail.Bcc.Add(mail.From.Address);
              
                mail.Subject = "Your Booking";

                SmtpClient sc = SiteMail.NewClient();

                sc.Send(mail);

            }
            
            /// <summary>
            /// The note is tied to the last leg and to the job, typed Manual and stamped with local
            /// time. The job's whole notes collection is then saved and the grid rebound.
            /// </summary>
            protected void btnSaveNote_Click(object sender, System.EventArgs e)
            {
                note nnote = new note(CurrentUser.BookedJob.JobLegs.LastLeg, CurrentUser.BookedJob);
                nnote.NoteText = notesEditor.Text;
                nnote.NoteType = NoteType.Manual;
                nnote.Created = DateTime.Now;

                CurrentUser.BookedJob.Notes.Add(nnote);

                new JobManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).SaveNotes(CurrentUser.BookedJob.Notes);
                ASPxGridViewNotes.DataBind();
            }

            protected void BtnComplete_Click(object sender, System.EventArgs e)
            {
                
                // ALLOW_PAYMENT is read here and again below. When payment is off, the job is put
                // OnHold before saving, so it is stored in that state.
                if (!cache.AppInfo.GetByValueName("ALLOW_PAYMENT", "true").AppBoolValue)
                    CurrentUser.BookedJob.JobState = JobState.OnHold;

                                
                CurrentUser.BookedJob.CRef = ASPxTextBoxCREF.Text;

                // The job is saved before any payment or mail, so the id and total sent below come
                // from the saved job.
                saveJob();

                if (cache.AppInfo.GetByValueName("ALLOW_PAYMENT", "true").AppBoolValue)
                {
                    
                    RemotePost formclient = new RemotePost();

                    // testMode=1 is sent only when the PAYMENT_PROVIDER_TEST setting's text is
                    // exactly "1".
                    if (cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_TEST, "1").AppValue == "1")
                    {
                        formclient.Add("testMode", "1");
                    }
                    
                    formclient.Add("email", CurrentUser.Login.User.Email);
                    formclient.Add("instId", cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_ID, "").AppValue);
                    // The job's Id is sent as the cart id, together with the user's email and the
                    // provider id setting.
                    formclient.Add("cartId", CurrentUser.BookedJob.Id.ToString());

                    // ClientNet is text. NumberStyles.Currency accepts a currency symbol and group
                    // separators, and the number is rewritten in the same culture. Example: under
                    // a culture using £ and commas, "£1,234.50" parses to 1234.50 and is sent as
                    // "1234.50".
                    formclient.Add("amount", Decimal.Parse(CurrentUser.BookedJob.ClientNet, NumberStyles.Currency, cache.MyCultureInfo).ToString(cache.MyCultureInfo));
                    formclient.Add("currency", cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_CUR, "GBP").AppValue);

                    formclient.Url = cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_URL, "").AppValue;
                    
                    formclient.Post();

                }
                else
                {
                    // With payment off, the confirmation is mailed and the user is sent to the
                    // BOOKING_COMPLETE_PAGE setting, with bookings.aspx given as the fallback.
                    sendmail();
                    Response.Redirect(cache.AppInfo.GetByValueName("BOOKING_COMPLETE_PAGE", "bookings.aspx").AppValue);
                }
                
            }

            protected void ASPxGridViewcdStock_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
            {
                // Refuses the row edit with a message when the session job is gone.
                if (CurrentUser.BookedJob == null)
                {
                    e.RowError = "Please login, your session has expired.";
                }
            }

            protected void btnAddRoute_Click(object sender, EventArgs e)
            {
            }

            protected void ASPxRadioButtonListVehicles_SelectedIndexChanged(object sender, System.EventArgs e)
            {
                // SelectedIndex -1 means nothing is chosen, so the job keeps its vehicle. The rate
                // grid is rebound either way.
                if ((sender as ASPxRadioButtonList).SelectedIndex != -1)
                {
                    CurrentUser.BookedJob.VehicleType = cache.VehicleTypes.ById(new Guid((sender as ASPxRadioButtonList).Value.ToString()));
                    ImgVehicle.Src = string.Format("signature.aspx?type=2&id={0}", CurrentUser.BookedJob.VehicleType.Id.ToString());
                }

                ASPxGridViewChargeTypes.DataBind();
            }

            protected void ASPxRadioButtonListService_SelectedIndexChanged(object sender, System.EventArgs e)
            {
                // The list value is a lookup Guid. The job's service changes only when an item is
                // selected, and the rates then follow through
                // ASPxGridViewChargeTypes_BeforePerformDataSelect.
                if ((sender as ASPxRadioButtonList).SelectedIndex != -1)
                    CurrentUser.BookedJob.DeliveryService = cache.Lookups.GetLookupTypeValue(new Guid((sender as ASPxRadioButtonList).Value.ToString()));

                ASPxGridViewChargeTypes.DataBind();
            }

            /// <summary>
            /// Saves the job and rebinds the leg grid, so stock changes show against the saved
            /// legs.
            /// </summary>
            protected void SaveActions()
            {
                saveJob();
                ASPxGridViewJob.DataBind();
            }

            protected void btnAddressBook_Click(object sender, EventArgs e)
            {
                ASPxPopupControlAddressBook.ShowOnPageLoad = true;
                // The address book is reloaded from the store on each click and kept in
                // CurrentUser.AddressBook. ASPxGridViewAddressBook_HtmlRowPrepared reads the
                // entries from there by row key.
                CurrentUser.AddressBook = new JobManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).GetAddresses(CurrentUser.Login.User.Id);
                ASPxGridViewAddressBook.DataSource = CurrentUser.AddressBook;
                ASPxGridViewAddressBook.DataBind();
            }

            protected void btnEditAddress_Click(object sender, System.EventArgs e)
            {
                ASPxPopupControlJobLeg.ShowOnPageLoad = true;
                // CommandArgument is the leg Guid. The address control is loaded from that leg,
                // and the popup opens on the next render.
                ucAddress.LoadData(CurrentUser.BookedJob.JobLegs.GetByID(new Guid((sender as ASPxButton).CommandArgument)));
            }

            protected void btnSaveLeg_Click(object sender, EventArgs e)
            {
                ASPxPopupControlJobLeg.ShowOnPageLoad = false;
                // ucAddress.JobLegId names the leg that btnEditAddress_Click loaded. Apply writes
                // the edits back into that leg, and the job is then saved.
                ucAddress.Apply(CurrentUser.BookedJob.JobLegs.GetByID(new Guid(ucAddress.JobLegId)));
                saveJob();
            }

            protected void ASPxButtonSaveStock_Click(object sender, EventArgs e)
            {
                // The order matters. The lists are filled before ApplyActions reads their values,
                // and the job is saved only after the action is applied.
                SetAddActionItems();
                ApplyActions();
                SaveActions();
                ASPxPopupControlAddStock.ShowOnPageLoad = false;
            }

            protected void btnAddStock_Click(object sender, EventArgs e)
            {
                // The lists are filled first, so SetActionData can select each one's first item.
                SetAddActionItems();
                SetActionData();
                ASPxPopupControlAddStock.ShowOnPageLoad = true;
            }

            /// <summary>
            /// Fills the stock popup's lists from lookups and the job's legs, then binds the
            /// undelivered items. Stock type and category start with "Not Set", whose value is
            /// Guid.Empty. The drop list is filled only when more than one leg is not deleted, from
            /// the delivery legs after the first leg. The pick list holds every leg.
            /// </summary>
            public void SetAddActionItems()
            {
                cboStockType.Items.Add("Not Set", Guid.Empty.ToString());
                
                foreach (lookup lu in TransportEntities.cache.Lookups.GetLookupTypeValues(lookupTypes.Depature))
                {
                    cboStockType.Items.Add(lu.Description, lu.Id.ToString());
                }

                cboCategory.Items.Add("Not Set", Guid.Empty.ToString());
                foreach (lookup lu in TransportEntities.cache.Lookups.GetLookupTypeValues(lookupTypes.DimensonUnit))
                {
                    cboCategory.Items.Add(lu.Description, lu.Id.ToString());
                }

                if (CurrentUser.BookedJob.JobLegs.NotDeleted.Count > 1)
                {
                    foreach (jobLeg jl in CurrentUser.BookedJob.JobLegs.DeliveryLegs(CurrentUser.BookedJob.JobLegs.FirstLeg.Id))
                    {
                        cboDrop.Items.Add(jl.FullAddress, jl.Id.ToString());
                    }
                }

                foreach (jobLeg jl in CurrentUser.BookedJob.JobLegs)
                {
                    cboPick.Items.Add(jl.FullAddress, jl.Id.ToString());
                }

                stockAction sa = new stockAction();
                sa.Job = CurrentUser.BookedJob;
                sa.Action = StockActionType.Created;

                List<stockAction> actions = new List<stockAction>();

                // Each consignment is listed once, keeping the first action found. Example:
                // actions with consignments A, A, B give the items A and B.
                foreach (stockAction newsa in CurrentUser.BookedJob.JobLegs.StockActions)
                {
                    stockAction result = actions.Find(delegate(stockAction p) { return p.Consignment == newsa.Consignment; });
                    if (result == null)
                    {
                        actions.Add(newsa);
                        cboConsignment.Items.Add(newsa.Consignment, newsa.Consignment);
                    }
                }

                // "NEW" carries a fresh Guid on each call, which becomes the consignment text if
                // chosen.
                cboConsignment.Items.Add("NEW", Guid.NewGuid().ToString());

                ASPxGridViewCollectedItems.DataSource = CurrentUser.BookedJob.GetUndeliveredItems();
                ASPxGridViewCollectedItems.DataBind();
                
            }

            /// <summary>
            /// Selects the first item in each list and rebinds the undelivered items with row
            /// caching on. Each list must already hold at least one item for Items[0].
            /// </summary>
            public void SetActionData()
            {
                if (CurrentUser.BookedJob == null) return;

                rblAction.SelectedIndex = rblAction.Items[0].Index;
                cboConsignment.SelectedIndex = cboConsignment.Items[0].Index;
                cboStockType.SelectedIndex = cboStockType.Items[0].Index;

                cboCategory.SelectedIndex = cboCategory.Items[0].Index;
                cboPick.SelectedIndex = cboPick.Items[0].Index;
                cboDrop.SelectedIndex = cboDrop.Items[0].Index;

                ASPxGridViewCollectedItems.DataSource = CurrentUser.BookedJob.GetUndeliveredItems();
                ASPxGridViewCollectedItems.DataBind();
                ASPxGridViewCollectedItems.EnableRowsCache = true;

            }

            /// <summary>
            /// Action value "0" calls ApplyCD with both a pickup and a drop leg and returns its
            /// result. Any other value is cast to StockActionType and sent to ApplyAction, and null
            /// is returned. Text fields are parsed with the current culture, so empty or
            /// non-numeric input throws. The item count is passed twice.
            /// </summary>
            public stockActions ApplyActions()
            {
                if (rblAction.Value.ToString() == "0")
                {
                    return CurrentUser.BookedJob.JobLegs.StockActions.ApplyCD(
                    CurrentUser.BookedJob.JobLegs.GetByID(new Guid(cboPick.Value.ToString())),

                    cache.Lookups.GetLookupTypeValue(new Guid(cboStockType.Value.ToString())),
                    cboConsignment.Value.ToString(),
                    Guid.Empty,
                    CurrentUser.BookedJob.JobLegs.GetByID(new Guid(cboDrop.Value.ToString())),

                    int.Parse(txtNumberOfItems.Text),
                    txtDescription.Text,
                    txtClientNumber.Text,

                    new Guid(cboCategory.Value.ToString()),
                    int.Parse(txtNumberOfItems.Text),
                    Decimal.Parse(txtHeigth.Text),
                    Decimal.Parse(txtWidth.Text),
                    Decimal.Parse(txtLength.Text),
                    Decimal.Parse(txtWeigth.Text)
                    );
                }
                else
                {
                    stockItems selitems = new stockItems();
                    // The selection is read from each undelivered item's checkbox in the grid.
                    // Items whose row has no checkbox are not selected.
                    foreach (stockItem si in CurrentUser.BookedJob.GetUndeliveredItems())
                    {
                        if (ASPxGridViewCollectedItems.FindRowCellTemplateControl(ASPxGridViewCollectedItems.FindVisibleIndexByKeyValue(si.Id), ASPxGridViewCollectedItems.Columns[0] as GridViewDataColumn, "ChkAdd") != null)
                        {
                            if ((ASPxGridViewCollectedItems.FindRowCellTemplateControl(ASPxGridViewCollectedItems.FindVisibleIndexByKeyValue(si.Id), ASPxGridViewCollectedItems.Columns["Select"] as GridViewDataColumn, "ChkAdd") as ASPxCheckBox).Checked)
                            {
                                selitems.Add(si);
                            }
                        }
                    }

                    CurrentUser.BookedJob.JobLegs.StockActions.ApplyAction(
                        (StockActionType)int.Parse(rblAction.Value.ToString()),

                        rblAction.Value.ToString() == "1" ?
                        CurrentUser.BookedJob.JobLegs.GetByID(new Guid(cboDrop.Value.ToString()))
                        : CurrentUser.BookedJob.JobLegs.GetByID(new Guid(cboPick.Value.ToString())),


                        cache.Lookups.GetLookupTypeValue(new Guid(cboStockType.Value.ToString())),
                        cboConsignment.Value.ToString(),
                        Guid.Empty,

                        selitems,
                        int.Parse(txtNumberOfItems.Text),
                        txtDescription.Text,
                        txtClientNumber.Text,

                        new Guid(cboCategory.Value.ToString()),
                        int.Parse(txtNumberOfItems.Text),
                        Decimal.Parse(txtHeigth.Text),
                        Decimal.Parse(txtWidth.Text),
                        Decimal.Parse(txtLength.Text),
                        Decimal.Parse(txtWeigth.Text)

                    );
                    return null;
                }
            }

    }
}
