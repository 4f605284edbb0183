/*
 * Runs the administrator screens of a transport booking site and serves two small helper pages.
 * Admin only opens for a logged-in administrator. On first load it fills its controls from the
 * web.config file and from application settings held in the shared cache. Its buttons write those
 * values back, run SQL script files against the database, or reload the cache. Signature streams
 * an image picked by query string: a signature drawn from stored strokes, a stored proof file, a
 * person image or a vehicle type image. Info hands a content name from the query string to a
 * content control.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Configuration;
using System.Configuration;
using System.Xml.Serialization;
using TransportEntities;
using TransportProcesses;
using DevExpress.Web;
using System.Data.SqlClient;
using System.IO;
using System.Drawing;

namespace fenberel
{
    /// <summary>
    /// Settings page whose handlers share the status label lblDbError and the connection string
    /// named "ConnectionString" in web.config.
    /// </summary>
    public class Admin : System.Web.UI.Page
    {
        protected DevExpress.Web.ASPxTabControl.ASPxPageControl ASPxPageControl1;
        protected TextBox txtDb;
        protected TextBox txtEmailServer;
        protected TextBox txtSmtpUsername;
        protected TextBox txtSmtpPassword;
        protected TextBox txtEmail;
        protected TextBox txtStyleName;
        protected Button btnCreateDb;
        protected Button btnUpdateDb;
        protected Button btnSaveConfig;
        protected Button btnReloadSettings;
        /// <summary>
        /// Shows the inverse of the FIRST_USE setting: ticked means FIRST_USE is false.
        /// </summary>
        protected CheckBox cbSecureConfig;
        protected TextBox txtKey;
        protected CheckBox cbSecureHtml;
        protected DropDownList ddMode;
        protected DropDownList ddlCulture;
        protected DropDownList ddlTime;
        protected CheckBox cbNotifyMsgSvr;
        protected CheckBox cbBook;
        protected CheckBox cbNewClient;
        protected TextBox txtMsgSvrIp;
        protected TextBox txMsgSvrPort;
        protected CheckBox cbForceLogin;
        protected CheckBox cbAllowPayment;
        protected CheckBox cbAllowBoolings;
        protected DropDownList ddlBookingPage;
        protected DropDownList ddlBookingCompletePage;
        protected DropDownList ddlViewJob;
        protected DropDownList ddlWebCash;
        protected TextBox txtDelay;
        protected TextBox txtAdvanceBooking;
        protected TextBox txtPostcodeValid;
        protected CheckBox cbShowService;
        protected TextBox txtReference;
        protected TextBox txtRefPrefix;
        protected DropDownList ddlRounding;
        protected DropDownList ddlPaymentType;
        protected TextBox txtPayID;
        protected TextBox txtPayPassword;
        protected TextBox txtPayURL;
        protected TextBox txtCurrencyCode;
        protected TextBox txtTestMode;
        protected fenberel.Controls.Map ucMap;
        protected System.Web.UI.UpdatePanel up_findaddress;
        protected TextBox txtBingLocation;
        protected Button btnFindDefaultMap;
        protected TextBox txtBingCountry;
        protected DropDownList ddlBingUnit;
        protected DropDownList ddlBingOptimise;
        protected RadioButtonList rblBingMapControl;
        protected TextBox txtSpeed;
        /// <summary>
        /// Status line that every handler writes its success text or error message to.
        /// </summary>
        protected Label lblDbError;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnSaveSettings;

        /// <summary>
        /// Non-administrators are sent to the login page. Administrators get the controls filled
        /// only on the first GET, so a postback keeps the values they typed.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // check login
            if (Classes.CurrentUser.Login == null || Classes.CurrentUser.Login.User.Administrator == false)
            {
                System.Web.Security.FormsAuthentication.RedirectToLoginPage();
                // Ends the response here so none of the settings below reach a user who is not an
                // administrator.
                Response.End();
            }
            else if (!Page.IsPostBack)
            {
                // A missing section or key throws here, and the catch shows the error. For
                // example, if "stylename" is absent, Settings["stylename"] is null and reading
                // .Value throws.
                try
                {
                    System.Configuration.Configuration rootWebConfig = WebConfigurationManager.OpenWebConfiguration("~");
                    System.Net.Configuration.MailSettingsSectionGroup mailSettings = rootWebConfig.GetSectionGroup("system.net/mailSettings") as System.Net.Configuration.MailSettingsSectionGroup;
                    // Called before the web.config fields are read. It has its own try block, so a
                    // failure inside it still lets the fields below be filled.
                    loadSettings();

                    txtStyleName.Text = rootWebConfig.AppSettings.Settings["stylename"].Value;
                    txtEmail.Text = mailSettings.Smtp.From;
                    txtEmailServer.Text = mailSettings.Smtp.Network.Host;
                    txtSmtpPassword.Text = mailSettings.Smtp.Network.Password;
                    txtSmtpUsername.Text = mailSettings.Smtp.Network.UserName;
                    // Read from the configuration the running site loaded, which can differ from
                    // the file on disk until the site restarts after a save.
                    txtDb.Text = WebConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
                }
                catch (Exception ex)
                {
                    // Puts the message and the stack trace on the page, split by an HTML line
                    // break.
                    lblDbError.Text = ex.Message + "<br>" + ex.StackTrace;
                }

            }
        }

        #region DATABASETABLAYER CODE

        /// <summary>
        /// Writes culture, SMTP, style name and connection string into the web.config at the site
        /// root, then saves the file and restarts the site so the new values take effect.
        /// </summary>
        protected void btnSaveConfig_Click(object sender, EventArgs e)
        {
            try
            {
                System.Configuration.Configuration rootWebConfig = WebConfigurationManager.OpenWebConfiguration("~");
                System.Net.Configuration.MailSettingsSectionGroup mailSettings = rootWebConfig.GetSectionGroup("system.net/mailSettings") as System.Net.Configuration.MailSettingsSectionGroup;
                System.Web.Configuration.GlobalizationSection globalSection = rootWebConfig.GetSection("system.web/globalization") as System.Web.Configuration.GlobalizationSection;

                // Both values come from cache.MyCultureInfo, not from ddlCulture. For an "en-GB"
                // culture, UICulture gets "en" and Culture gets "en-GB".
                globalSection.UICulture = cache.MyCultureInfo.TwoLetterISOLanguageName;
                globalSection.Culture = cache.MyCultureInfo.Name;
                mailSettings.Smtp.From = txtEmail.Text;
                mailSettings.Smtp.Network.Host = txtEmailServer.Text;
                mailSettings.Smtp.Network.Password = txtSmtpPassword.Text;
                mailSettings.Smtp.Network.UserName = txtSmtpUsername.Text;
                // Mono writes back only the parts set here: without this line the pickup folder is dropped from the file.
                mailSettings.Smtp.SpecifiedPickupDirectory.PickupDirectoryLocation = mailSettings.Smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;

                rootWebConfig.AppSettings.Settings["stylename"].Value = txtStyleName.Text;
                rootWebConfig.ConnectionStrings.ConnectionStrings["ConnectionString"].ConnectionString = txtDb.Text;
                // Nothing reaches disk until this call. An exception thrown earlier leaves the
                // file as it was and shows only the message.
                rootWebConfig.Save();
                // Mono does not restart the site on its own save, as IIS does: restart once this answer has gone.
                System.Threading.Tasks.Task.Delay(1000).ContinueWith(t => HttpRuntime.UnloadAppDomain());

                // The reply is sent before the delayed unload runs, so this text reaches the
                // browser.
                lblDbError.Text = "web.config saved";
            }
            catch (Exception ex)
            {
                lblDbError.Text = ex.Message;
            }
        }

        /// <summary>
        /// Applies alterdb.sql and then createsp.sql to the existing database.
        /// </summary>
        protected void btnUpdateDb_Click(object sender, EventArgs e)
        {
            try
            {
                RunScript(true);
                lblDbError.Text = "Update completed";
            }
            catch (Exception ex)
            {
                lblDbError.Text = ex.Message;
            }
        }

        /// <summary>
        /// Runs createdb.sql when updateDb is false and alterdb.sql when it is true, then runs
        /// createsp.sql in both cases. The first failing command throws out of here. Commands that
        /// already ran stay applied, because no transaction wraps them.
        /// </summary>
        public void RunScript(bool updateDb)
        {
            string[] arrStrSQLCmd;
            if (updateDb == false)
            {
                // The path is resolved by Server.MapPath relative to the current request and
                // points at the app_data folder.
                StreamReader sqlReader = System.IO.File.OpenText(Server.MapPath("app_data//createdb.sql"));
                arrStrSQLCmd = ParseScriptToCommands(sqlReader.ReadToEnd());
                foreach (string strCmd in arrStrSQLCmd)
                {
                    RunCommandScript(strCmd);
                }
            }

            if (updateDb == true)
            {
                StreamReader sqlReader = System.IO.File.OpenText(Server.MapPath("app_data//alterdb.sql"));
                arrStrSQLCmd = ParseScriptToCommands(sqlReader.ReadToEnd());
                foreach (string strCmd in arrStrSQLCmd)
                {
                    RunCommandScript(strCmd);
                }
            }

            {
                // Runs for both create and update, after the table scripts, so the procedures are
                // built on the tables those scripts leave.
                StreamReader sqlReader = System.IO.File.OpenText(Server.MapPath("app_data//createsp.sql"));
                arrStrSQLCmd = ParseScriptToCommands(sqlReader.ReadToEnd());
                foreach (string strCmd in arrStrSQLCmd)
                {
                    RunCommandScript(strCmd);
                }
            }
        }

        /* 
        Parse an SQL script to individual commands. SQL statements do not have a fixed
        terminator like the C/C++ (;), they use the GO key word. Therefore we have to
        parse the script looking for GO statements to split a script into commands.
             */

        public string[] ParseScriptToCommands(string strScript)
        {
            // Splits on "GO" followed by CRLF, ignoring case. For example, "CREATE TABLE a(x
            // int)\r\nGO\r\nSELECT 1" gives "CREATE TABLE a(x int)\r\n" and "SELECT 1". A script
            // that ends in "GO\r\n" yields an empty last piece, which RunCommandScript skips.
            return System.Text.RegularExpressions.Regex.Split(strScript, @"GO" + "\r\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Belongs to the page instance. Every command of one button click shares it, and each new
        /// request opens a new one on its first command.
        /// </summary>
        private System.Data.SqlClient.SqlConnection sqlCon = null;

        /// <summary>
        /// Opens the shared connection on first use and reopens it if it is not open. It then runs
        /// a non-empty command with ExecuteNonQuery. It returns true whenever it returns; SQL
        /// errors come out as exceptions instead.
        /// </summary>
        public bool RunCommandScript(string strCmd)
        {   // establish a connection for this script
            if (sqlCon == null)
            {   //make sure we have a connection
                sqlCon = new SqlConnection();
                // Uses the connection string the running site loaded, so a value just saved on the
                // config tab is not used until the restart.
                sqlCon.ConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
                sqlCon.Open(); //open the connection, we don't want to do this all the time
            }

            SqlCommand sqlCmd = new SqlCommand(); //will be our command object for processing
            if (sqlCon.State != System.Data.ConnectionState.Open) sqlCon.Open(); //make sure the connection is open
            sqlCmd.Connection = sqlCon; //assign the connection to our command object for processing

            // Skips the empty pieces that ParseScriptToCommands leaves after a final GO.
            if (strCmd.Length > 0)
            {   // is there a command to run?
                sqlCmd.CommandText = strCmd;
                sqlCmd.ExecuteNonQuery();
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Builds the database from createdb.sql and then createsp.sql, and reports the first
        /// error, if any.
        /// </summary>
        protected void btnCreateDb_Click(object sender, EventArgs e)
        {
            try
            {
                RunScript(false);
                lblDbError.Text = "Database created";
            }
            catch (Exception ex)
            {
                lblDbError.Text = ex.Message;
            }
        }

        /// <summary>
        /// Reloads the shared cache from the database. When a website cash client is set, it also
        /// loads that client into Application["CashUser"], which every session shares. When the
        /// setting holds the empty Guid string, Application["CashUser"] is left unchanged.
        /// </summary>
        protected void btnReloadSettings_Click(object sender, EventArgs e)
        {
            cache.Refresh(new ClientManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).GetCache());
            if (cache.AppInfo.GetByValueName(applicaionInfos.WEBSITE_CASH, Guid.Empty.ToString()).AppValue != Guid.Empty.ToString())
            {
                Application["CashUser"] = new ClientManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).LoadClient(new Guid(cache.AppInfo.GetByValueName(applicaionInfos.WEBSITE_CASH, Guid.Empty.ToString()).AppValue));
            }
        }

        /// <summary>
        /// Copies each named setting from cache.AppInfo into its control, passing each name with a
        /// default string. It also binds the culture, time zone and cash-user lists. All of this
        /// sits in one try block, so the first failure leaves later controls unfilled.
        /// </summary>
        protected void loadSettings()
        {
            // maps
            try
            {
                // The integer value is turned into text so it can match a list item value such as
                // "0" or "1".
                ddlBingUnit.SelectedValue = cache.AppInfo.GetByValueName(applicaionInfos.DISTANCE_TYPE, "0").AppIntValue.ToString();
                ddlBingOptimise.SelectedValue = cache.AppInfo.GetByValueName(applicaionInfos.MAP_OPTIMISE_TYPE, "0").AppIntValue.ToString();

                txtBingCountry.Text = cache.AppInfo.GetByValueName(applicaionInfos.DEFAULT_COUNTRY, "UK").AppValue;

                rblBingMapControl.SelectedValue = cache.AppInfo.GetByValueName(applicaionInfos.MAP_CONTROL, "0").AppValue;
                txtSpeed.Text = cache.AppInfo.GetByValueName(applicaionInfos.AVERAGE_SPEED, "50").AppValue;

                txMsgSvrPort.Text = cache.AppInfo.GetByValueName("MsgSvrPort", "5555").AppValue;
                txtMsgSvrIp.Text = cache.AppInfo.GetByValueName("MsgSvrIp", "192.168.1.2").AppValue;
                txtPayURL.Text = cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_URL, "").AppValue;
                txtPayID.Text = cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_ID, "").AppValue;
                txtTestMode.Text = cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_TEST, "1").AppValue;
                txtCurrencyCode.Text = cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_CUR, "GBP").AppValue;
                ddlPaymentType.SelectedValue = cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER, "1").AppValue;
                cbAllowBoolings.Checked = cache.AppInfo.GetByValueName("ALLOW_BOOKING", "true").AppBoolValue;
                cbForceLogin.Checked = cache.AppInfo.GetByValueName("FORCE_LOGIN", "false").AppBoolValue;
                // The stored flag is inverted for display, so FIRST_USE true leaves the box clear.
                cbSecureConfig.Checked = !cache.AppInfo.GetByValueName("FIRST_USE", "true").AppBoolValue;
                cbSecureHtml.Checked = cache.AppInfo.GetByValueName("SECURE_HTML", "false").AppBoolValue;
                cbAllowPayment.Checked = cache.AppInfo.GetByValueName("ALLOW_PAYMENT", "true").AppBoolValue;
                cbNotifyMsgSvr.Checked = cache.AppInfo.GetByValueName("NOTIFY_MSGSVR", "true").AppBoolValue;
                cbBook.Checked = cache.AppInfo.GetByValueName("SHOW_BOOK", "true").AppBoolValue;
                cbNewClient.Checked = cache.AppInfo.GetByValueName("SHOW_CLIENT", "true").AppBoolValue;

                txtPostcodeValid.Text = cache.AppInfo.GetByValueName(applicaionInfos.POSTCODE_VALID, @"^[A-Za-z]{1,2}[0-9A-Za-z]{1,2}[ ]?[0-9]{0,1}[A-Za-z]{2}$").AppValue;
                // The default passed with APP_KEY is a new Guid, so each call pairs the name with
                // a different default.
                txtKey.Text = cache.AppInfo.GetByValueName(applicaionInfos.APP_KEY, Guid.NewGuid().ToString()).AppValue;
                cbShowService.Checked = cache.AppInfo.GetByValueName(applicaionInfos.WEBSITE_SHOW_SERVICE, "0").AppBoolValue;
                // Shown through AppIntValue here, but saveSettings stores the raw text as
                // AppValue.
                txtDelay.Text = cache.AppInfo.GetByValueName("SIMPLE_DELAY", "0").AppIntValue.ToString();

                txtAdvanceBooking.Text = cache.AppInfo.GetByValueName(applicaionInfos.ADV_BK_HRS, "0").AppIntValue.ToString();
                ddlRounding.SelectedValue = cache.AppInfo.GetByValueName(applicaionInfos.ROUNDING, "0").AppValue;
                txtReference.Text = cache.AppInfo.GetByValueName(applicaionInfos.JOB_REF, "1").AppValue;
                txtRefPrefix.Text = cache.AppInfo.GetByValueName("JobPreFix", "WEB").AppValue;
                ddMode.SelectedValue = cache.AppInfo.GetByValueName("WEBSITE_MODE", "0").AppIntValue.ToString();
                ddlBookingPage.SelectedValue = cache.AppInfo.GetByValueName("BOOKING_PAGE", "booking.aspx").AppValue;
                ddlBookingCompletePage.SelectedValue = cache.AppInfo.GetByValueName("BOOKING_COMPLETE_PAGE", "bookings.aspx").AppValue;
                ddlViewJob.SelectedValue = cache.AppInfo.GetByValueName("VIEWJOB_PAGE", "booking.aspx").AppValue;

                // The list is bound again on each first load. If the stored culture is not one of
                // the items, setting SelectedValue throws, and the time zone and cash-user lists
                // below stay unfilled.
                ddlCulture.DataSource = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures);
                ddlCulture.DataTextField = "DisplayName";
                ddlCulture.DataValueField = "Name";
                ddlCulture.DataBind();
                ddlCulture.SelectedValue = cache.AppInfo.GetByValueName(applicaionInfos.APP_CULTURE, "en-GB").AppValue;

                // Items use the time zone Id as their value, so the stored APP_TIMEZONE must be an
                // Id such as "GMT Standard Time".
                ddlTime.DataSource = TimeZoneInfo.GetSystemTimeZones();
                ddlTime.DataTextField = "DisplayName";
                ddlTime.DataValueField = "Id";
                ddlTime.DataBind();
                ddlTime.SelectedValue = cache.AppInfo.GetByValueName(applicaionInfos.APP_TIMEZONE, "GMT Standard Time").AppValue;

                // who can be a cash user?
                people clients = new PersonManager(WebConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).GetPeople(TransportEntities.FindType.Client);
                ddlWebCash.DataSource = clients;
                ddlWebCash.DataValueField = "Id";
                ddlWebCash.DataTextField = "Company";
                ddlWebCash.DataBind();
                // The stored client is selected only if it is in the list, so a removed client or
                // the empty Guid leaves the default first item selected instead of throwing.
                if (ddlWebCash.Items.FindByValue(cache.AppInfo.GetByValueName(applicaionInfos.WEBSITE_CASH, Guid.Empty.ToString()).AppValue) != null)
                    ddlWebCash.Items.FindByValue(cache.AppInfo.GetByValueName(applicaionInfos.WEBSITE_CASH, Guid.Empty.ToString()).AppValue).Selected = true;

            }
            catch (Exception ex)
            { lblDbError.Text = ex.Message + "<br>" + ex.StackTrace; }
        }

        /// <summary>
        /// Copies every control back into its entry in cache.AppInfo, then writes the whole set to
        /// the database through ConfigManager. Controls such as ddlWebCash must hold the items
        /// loadSettings bound, or SelectedValue comes back empty.
        /// </summary>
        protected void saveSettings()
        {
            cache.AppInfo.GetByValueName(applicaionInfos.MAP_OPTIMISE_TYPE, "0").AppValue = ddlBingOptimise.SelectedValue;
            cache.AppInfo.GetByValueName(applicaionInfos.DISTANCE_TYPE, "0").AppValue = ddlBingUnit.SelectedValue;


            cache.AppInfo.GetByValueName(applicaionInfos.DEFAULT_COUNTRY, "UK").AppValue = txtBingCountry.Text;

            cache.AppInfo.GetByValueName(applicaionInfos.MAP_CONTROL, "0").AppValue = rblBingMapControl.SelectedValue;
            cache.AppInfo.GetByValueName(applicaionInfos.AVERAGE_SPEED, "50").AppValue = txtSpeed.Text;

            cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_ID, "").AppValue = txtPayID.Text;
            cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_URL, "").AppValue = txtPayURL.Text;
            cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_CUR, "GBP").AppValue = txtCurrencyCode.Text;
            cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER_TEST, "1").AppValue = txtTestMode.Text;
            // Uses SelectedItem.Value, which throws if the list has no selected item.
            cache.AppInfo.GetByValueName(applicaionInfos.PAYMENT_PROVIDER, "1").AppValue = ddlPaymentType.SelectedItem.Value;

            cache.AppInfo.GetByValueName("MsgSvrPort", "").AppValue = txMsgSvrPort.Text;
            cache.AppInfo.GetByValueName("MsgSvrIp", "").AppValue = txtMsgSvrIp.Text;

            cache.AppInfo.GetByValueName(applicaionInfos.APP_KEY, Guid.NewGuid().ToString()).AppValue = txtKey.Text;
            cache.AppInfo.GetByValueName("ALLOW_BOOKING", "").AppBoolValue = cbAllowBoolings.Checked;
            // Stored inverted, matching the display in loadSettings.
            cache.AppInfo.GetByValueName("FIRST_USE", "true").AppBoolValue = !cbSecureConfig.Checked;
            cache.AppInfo.GetByValueName("SECURE_HTML", "false").AppBoolValue = cbSecureHtml.Checked;
            cache.AppInfo.GetByValueName("ALLOW_PAYMENT", "").AppBoolValue = cbAllowPayment.Checked;
            cache.AppInfo.GetByValueName("NOTIFY_MSGSVR", "").AppBoolValue = cbNotifyMsgSvr.Checked;
            cache.AppInfo.GetByValueName("FORCE_LOGIN", "false").AppBoolValue = cbForceLogin.Checked;

            cache.AppInfo.GetByValueName("SHOW_BOOK", "true").AppBoolValue = cbBook.Checked;
            cache.AppInfo.GetByValueName("SHOW_CLIENT", "true").AppBoolValue = cbNewClient.Checked;

            cache.AppInfo.GetByValueName("WEBSITE_MODE", "").AppValue = ddMode.SelectedValue;
            cache.AppInfo.GetByValueName("BOOKING_PAGE", "").AppValue = ddlBookingPage.SelectedValue;
            cache.AppInfo.GetByValueName("VIEWJOB_PAGE", "viewjob.aspx").AppValue = ddlViewJob.SelectedValue;

            cache.AppInfo.GetByValueName("BOOKING_COMPLETE_PAGE", "payment.aspx").AppValue = ddlBookingCompletePage.SelectedValue;
            cache.AppInfo.GetByValueName(applicaionInfos.JOB_REF, "1").AppValue = txtReference.Text;
            cache.AppInfo.GetByValueName("JobPreFix", "WEB").AppValue = txtRefPrefix.Text;
            cache.AppInfo.GetByValueName(applicaionInfos.ROUNDING, "0").AppValue = ddlRounding.SelectedValue;
            int myAdvNum = 0;
            // Text that is not a number leaves myAdvNum at 0. For example, "abc" is saved as 0
            // hours and "24" as 24.
            int.TryParse(txtAdvanceBooking.Text, out myAdvNum);
            cache.AppInfo.GetByValueName(applicaionInfos.ADV_BK_HRS, "0").AppIntValue = myAdvNum;

            cache.AppInfo.GetByValueName(applicaionInfos.POSTCODE_VALID, @"^[A-Za-z]{1,2}[0-9A-Za-z]{1,2}[ ]?[0-9]{0,1}[A-Za-z]{2}$").AppValue = txtPostcodeValid.Text;
            // A new cash client only reaches Application["CashUser"] after btnReloadSettings runs.
            cache.AppInfo.GetByValueName(applicaionInfos.WEBSITE_CASH, Guid.Empty.ToString()).AppValue = ddlWebCash.SelectedValue;
            cache.AppInfo.GetByValueName(applicaionInfos.APP_CULTURE, "en-GB").AppValue = ddlCulture.SelectedValue;
            cache.AppInfo.GetByValueName(applicaionInfos.APP_TIMEZONE, "GMT Standard Time").AppValue = ddlTime.SelectedValue;
            cache.AppInfo.GetByValueName(applicaionInfos.WEBSITE_SHOW_SERVICE, "0").AppBoolValue = cbShowService.Checked;
            // Stored as text, so any entry is kept as typed, even though loadSettings reads it
            // back through AppIntValue.
            cache.AppInfo.GetByValueName("SIMPLE_DELAY", "0").AppValue = txtDelay.Text;

            new ConfigManager(WebConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).SaveAppData(cache.AppInfo);
        }
        /// <summary>
        /// Has no try block, so an exception in saveSettings is not caught here or shown in
        /// lblDbError.
        /// </summary>
        protected void btnSaveSettings_Click(object sender, EventArgs e)
        {
            saveSettings();
        }
    }

    /// <summary>
    /// Streams an image for the Guid in the "id" query value. A missing or empty "type" serves a
    /// proof of delivery, "1" a person image, and "2" a vehicle type image. A missing id throws
    /// NullReferenceException, and a malformed one throws FormatException from the Guid
    /// constructor.
    /// </summary>
    public class Signature : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Guid id = new Guid(Request.QueryString["id"].ToString());
            string type = Request.QueryString["type"] == null ? "" : Request.QueryString["type"];

            if (type == string.Empty)
            {
                DriverManager dm = new DriverManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                TransportEntities.pod pod = dm.LoadPOD(id);

                // When there is no record or no stored bytes, nothing is written and the page
                // sends an empty response.
                if (pod != null && pod.PODImage != null)
                {
                    if (pod.PodType == PODType.Signature)
                    {
                        try
                        {
                            // The canvas is 216 by 134 pixels. The border is drawn at 215 by 133
                            // because DrawRectangle covers width plus one pixel, which keeps the
                            // right and bottom edges inside the bitmap.
                            Bitmap image = new Bitmap(216, 134);
                            Graphics g = System.Drawing.Graphics.FromImage(image);
                            g.Clear(System.Drawing.Color.Cornsilk);
                            g.DrawRectangle(Pens.Gray, 0, 0, 215, 133);
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                            System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix();
                            // A scale of 1 on both axes leaves stroke coordinates unchanged, so
                            // stored points map one to one onto pixels.
                            m.Scale(1, 1);
                            g.Transform = m;

                            // SignatureData turns the stored bytes into strokes, each an array of
                            // points. Null or empty strokes are skipped, and the rest are drawn as
                            // curves with tension 0.5.
                            SignatureData sig = new SignatureData(pod.PODImage);
                            foreach (Point[] l in sig.Lines)
                            {
                                if (l != null)
                                {
                                    if (l.Length > 0)
                                    {
                                        g.DrawCurve(Pens.Firebrick, l, 0.5f);
                                    }
                                }
                            }
                            Response.Clear();
                            Response.ContentType = ".bmp";
                            Response.AddHeader("content-disposition", "filename=signature.bmp");
                            System.IO.MemoryStream stream = new System.IO.MemoryStream();
                            // A copy of the drawn bitmap is encoded as BMP into memory, and those
                            // bytes are written to the response.
                            Bitmap bmpImage = new Bitmap(image);

                            bmpImage.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                            byte[] bmpPixels = stream.ToArray();
                            stream.Close();

                            Response.BinaryWrite(bmpPixels);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        Response.Clear();
                        // The content type is set to the stored file's extension, for example
                        // ".pdf", and the file is sent under its stored name.
                        Response.ContentType = System.IO.Path.GetExtension(pod.Filename);
                        Response.AddHeader("content-disposition", string.Format("filename={0}", pod.Filename));
                        Response.BinaryWrite(pod.PODImage);
                    }
                }
            }
            else if (type == "1")
            {
                PersonManager pm = new PersonManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                pm.Load(id);
                person p = pm.currentPerson;

                Response.Clear();
                Response.AddHeader("content-disposition", "filename=signature.bmp");
                // The person's image bytes are sent under the name signature.bmp with no content
                // type set, whatever the image format is.
                Response.BinaryWrite(p.Image);
            }
            else if (type == "2")
            {
                // Looked up in the cached vehicle types, not the database, so vehicle types added
                // since the last cache refresh are not found here.
                vehicleType VehType = cache.VehicleTypes.ById(id);

                Response.Clear();
                Response.AddHeader("content-disposition", "filename=signature.bmp");
                Response.BinaryWrite(VehType.Image);
            }
        }
    }

    /// <summary>
    /// Shows a block of content named by the "cid" query value. Paragraph1.ContentName is set to
    /// null when "cid" is absent.
    /// </summary>
    public class Info : System.Web.UI.Page
    {
        protected fenberel.Controls.Content Paragraph1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Paragraph1.ContentName = Request.QueryString["cid"];
        }

    }
}
