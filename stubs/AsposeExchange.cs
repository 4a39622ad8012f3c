// Stand-in for Aspose.Email's Exchange Web Services client (EWSClient, IEWSClient and their
// info types), which talks to Exchange Online: a paid library and a server that can't be had
// here. Only the members the program calls. It keeps each mailbox in a local folder: the folder
// the setting EWS_STANDIN_FOLDER (an environment variable) names, else ExchangeStandIn in the
// user's local application data, then one folder per mailbox address. A mail folder is a
// directory (its folder class in .folderclass), a message a numbered .msg, an appointment a
// numbered .ics file.
using System;
using System.IO;
using System.Net;
using System.Text;
using Aspose.Email.Calendar;
using Aspose.Email.Mapi;

namespace Aspose.Email.Clients
{
    public class OAuthNetworkCredential : NetworkCredential
    {
        public OAuthNetworkCredential(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; private set; }
    }
}

namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeMailboxInfo
    {
        public string RootUri { get; set; }
    }

    public class ExchangeFolderInfo
    {
        public string Uri { get; set; }
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public interface IEWSClient : IDisposable
    {
        bool UseSlashAsFolderSeparator { get; set; }
        ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress);
        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);
        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName, object permissions, string folderClass);
        void AppendMessage(string folderUri, MapiMessage message);
        string CreateAppointment(Appointment appointment, string folderUri);
    }

    public static class EWSClient
    {
        /// <summary>
        /// The mailbox URI is ignored and no server is contacted, unlike Aspose, which opens an EWS
        /// connection; only an OAuth credential with an empty token fails.
        /// </summary>
        public static IEWSClient GetEWSClient(string mailboxUri, NetworkCredential credentials)
        {
            OAuthNetworkCredential token = credentials as OAuthNetworkCredential;
            if (token != null && string.IsNullOrEmpty(token.AccessToken))
                throw new UnauthorizedAccessException("No access token.");
            return new LocalEWSClient();
        }

        /// <summary>
        /// The username and password are never checked, unlike Aspose, whose client signs in to the
        /// server.
        /// </summary>
        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password)
        {
            return new LocalEWSClient();
        }
    }

    internal class LocalEWSClient : IEWSClient
    {
        public bool UseSlashAsFolderSeparator { get; set; }

        public ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress)
        {
            string root = Environment.GetEnvironmentVariable("EWS_STANDIN_FOLDER");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ExchangeStandIn");
            string mailbox = Path.Combine(root, mailboxAddress);
            Directory.CreateDirectory(mailbox);
            return new ExchangeMailboxInfo { RootUri = mailbox };
        }

        public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName)
        {
            return CreateFolder(parentFolderUri, folderName, null, null);
        }

        /// <summary>
        /// The permissions argument is ignored, unlike Aspose, which sets them on the new folder.
        /// </summary>
        public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName, object permissions, string folderClass)
        {
            string folder = Path.Combine(parentFolderUri, UseSlashAsFolderSeparator ? folderName.Replace('/', Path.DirectorySeparatorChar) : folderName.Replace('/', '_'));
            Directory.CreateDirectory(folder);
            if (folderClass != null)
                File.WriteAllText(Path.Combine(folder, ".folderclass"), folderClass);
            return new ExchangeFolderInfo { Uri = folder };
        }

        public void AppendMessage(string folderUri, MapiMessage message)
        {
            message.Save(NextItem(folderUri, ".msg"));
        }

        /// <summary>
        /// Returns the new .ics file's path, where Aspose returns the appointment's Exchange id.
        /// </summary>
        public string CreateAppointment(Appointment appointment, string folderUri)
        {
            Func<string, string> text = value => (value ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
            string path = NextItem(folderUri, ".ics");
            File.WriteAllText(path, "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//Exchange stand-in//EN\r\nBEGIN:VEVENT\r\n" +
                "UID:" + Guid.NewGuid() + "\r\n" +
                "DTSTART:" + appointment.StartDate.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'") + "\r\n" +
                "DTEND:" + appointment.EndDate.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'") + "\r\n" +
                "SUMMARY:" + text(appointment.Summary) + "\r\nLOCATION:" + text(appointment.Location) + "\r\nDESCRIPTION:" + text(appointment.Description) + "\r\n" +
                "END:VEVENT\r\nEND:VCALENDAR\r\n", new UTF8Encoding(false));
            return path;
        }

        private static string NextItem(string folderUri, string extension)
        {
            return Path.Combine(folderUri, (Directory.GetFiles(folderUri, "*" + extension).Length + 1).ToString("D4") + extension);
        }

        /// <summary>
        /// Closes nothing, unlike Aspose, whose client releases its server connection.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
