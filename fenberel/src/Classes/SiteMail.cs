using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Web.Hosting;

namespace fenberel.Classes
{
    /// <summary>
    /// Mail as .NET makes it from system.net/mailSettings/smtp. Mono leaves a new MailMessage's From
    /// null and a new SmtpClient's delivery method and pickup folder unset.
    /// </summary>
    public static class SiteMail
    {
        static SmtpSection Smtp { get { return ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection; } }

        public static MailMessage NewMessage()
        {
            MailMessage m = new MailMessage();
            if (m.From == null && Smtp != null && !string.IsNullOrEmpty(Smtp.From)) m.From = new MailAddress(Smtp.From);
            return m;
        }

        /// <summary>A pickup folder given relative to the site (e.g. ~/app_data/mail) is made absolute.</summary>
        public static SmtpClient NewClient()
        {
            SmtpClient c = new SmtpClient();
            if (Smtp != null && Smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
            {
                string folder = Smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
                c.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                c.PickupDirectoryLocation = Path.IsPathRooted(folder) ? folder : HostingEnvironment.MapPath(folder.StartsWith("~") ? folder : "~/" + folder);
            }
            return c;
        }
    }
}
