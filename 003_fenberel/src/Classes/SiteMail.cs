using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;

namespace fenberel.Classes
{
    /// <summary>
    /// A new mail message with From set from system.net/mailSettings/smtp, as .NET does by itself
    /// (Mono leaves From null, so the pages' From.Address would throw).
    /// </summary>
    public static class SiteMail
    {
        public static MailMessage NewMessage()
        {
            MailMessage m = new MailMessage();
            SmtpSection smtp = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
            if (m.From == null && smtp != null && !string.IsNullOrEmpty(smtp.From)) m.From = new MailAddress(smtp.From);
            return m;
        }
    }
}
