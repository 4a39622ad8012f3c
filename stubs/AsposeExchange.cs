// Stand-in for Aspose.Email's Exchange Web Services client (EWSClient, IEWSClient and their
// info types), which talks to Exchange Online: a paid library and a server that can't be had
// here. Only the members the program calls.
using System;
using System.Net;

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
    }

    public static class EWSClient
    {
        public static IEWSClient GetEWSClient(string mailboxUri, NetworkCredential credentials)
        {
            throw new NotImplementedException();
        }

        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password)
        {
            throw new NotImplementedException();
        }
    }
}
