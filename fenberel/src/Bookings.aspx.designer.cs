namespace fenberel
{
    public partial class Bookings
    {
        protected global::DevExpress.Web.ASPxGridView.ASPxGridView ASPxGridViewJobs;
    }
}
