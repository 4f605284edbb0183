using System;
using System.IO;
using System.Linq;

namespace TransportTests
{
    /// <summary>
    /// The site's mail pickup folder (web.config SpecifiedPickupDirectory, written by scripts/start.sh):
    /// TRANSPORT_MAIL, or this checkout's fenberel/src/app_data/mail.
    /// </summary>
    public static class Mail
    {
        public static readonly string Folder = Environment.GetEnvironmentVariable("TRANSPORT_MAIL")
            ?? Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Mail).Assembly.Location), "../../../../../fenberel/src/app_data/mail"));

        /// <summary>The messages (.eml text, quoted-printable soft breaks joined) that hold the given text.</summary>
        public static string[] Holding(string text)
        {
            return Directory.GetFiles(Folder, "*.eml").Select(f => File.ReadAllText(f).Replace("=\r\n", ""))
                .Where(m => m.Contains(text)).ToArray();
        }
    }
}
