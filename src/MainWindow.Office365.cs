/*
 * Reads recovered calendar entries into Aspose Appointment objects, reconnects to Exchange Online
 * over EWS with an OAuth token taken silently from the MSAL client in pca, and creates mailbox
 * folders under a folder named by sourceFileName. The connection code stores its results in the
 * shared fields Client, credentials and _MailboxInfo. CreateMailboxFolder runs the same connection
 * steps itself on every call, so it does not rely on an earlier ConnectToExchangeOnline call.
 * Folder creation failures are only logged and flagged in itemsFailed, while connection failures
 * in ConnectToExchangeOnline go back to its caller.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Calendar;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Storage.Pst;

using ExchangeWebService = Aspose.Email.Clients.Exchange.WebService;
using Microsoft.Identity.Client;

namespace PSTRepairWizard
{
    public partial class MainWindow : Form
    {
        #region Private Function for getting Appointment from PSTRepairAppointmentReader object

        /// <summary>
        /// Returns null instead of throwing when the appointment cannot be built; every field
        /// starts as an empty string so that a failed read leaves a known value.
        /// </summary>
        private Appointment ConvertToEWSAppointment(PSTRepairAppointmentReader oAppointment)
        {
            try
            {
                string _AppointmentSubject, _AppointmentDescription, _AppointmentStartTime, _AppointmentEndTime, _AppointmentLocation;

                _AppointmentSubject = string.Empty;
                _AppointmentDescription = string.Empty;
                _AppointmentStartTime = string.Empty;
                _AppointmentEndTime = string.Empty;
                _AppointmentLocation = string.Empty;

                // Each property is read in its own try, so one unreadable property leaves only its
                // own value empty and the rest are still read.
                try
                {
                    _AppointmentSubject = oAppointment.GetAppointmentSubject;

                    // Empty or null notes are skipped, so the description stays an empty string
                    // rather than null.
                    if (!String.IsNullOrEmpty(oAppointment.GetAppointmentNotes))
                    {
                        _AppointmentDescription = oAppointment.GetAppointmentNotes;
                    }
                }
                catch (Exception ex) { }

                #region Get Appointment Location

                try
                {
                    _AppointmentLocation = oAppointment.GetAppointmentLocation;
                }
                catch (Exception ex) { }

                #endregion

                #region Get Appointment Starttime

                try
                {
                    _AppointmentStartTime = oAppointment.GetAppointmentStartDate;
                }
                catch (Exception ex) { }

                #endregion

                #region Get Appointment EndTime

                try
                {
                    _AppointmentEndTime = oAppointment.GetAppointmentEndDate;
                }
                catch (Exception ex) { }

                #endregion

                // The appointment is built with no organizer and an empty attendee collection, so
                // only location, times, summary and description carry over.
                MailAddressCollection requiredAttendees = new MailAddressCollection();
                // If a date was never read, Convert.ToDateTime gets an empty string and throws,
                // and the outer catch then returns null for the whole appointment.
                Appointment oEwsAppointment = new Appointment(_AppointmentLocation, Convert.ToDateTime(_AppointmentStartTime), Convert.ToDateTime(_AppointmentEndTime), null, requiredAttendees);

                #region Set other properties of appointment

                try
                {
                    oEwsAppointment.Summary = _AppointmentSubject;
                }
                catch (Exception ex) { }

                try
                {
                    oEwsAppointment.Description = _AppointmentDescription;
                }
                catch (Exception ex) { }

                #endregion

                return oEwsAppointment;
            }
            catch (Exception ex)
            { }

            return null;
        }
        #endregion

        #region Reopens the File in Tree
        /// <summary>
        /// Makes the loaded file the current one again, its blocks read back.
        /// </summary>
        private void ReopenInTree(string FileLocation)
        {
            try
            {
                // Open handles are closed before the file is read again.
                objFormController._CloseFileHandles();

                // Every entry whose location matches is loaded, by its list index passed as a
                // string, so a file listed twice is read twice.
                for (int i = 0; i < objFormController._FilesList.Count; i++)
                {
                    if (FileLocation == objFormController._FilesList[i].location)
                    {
                        objFormController._GetPSTItemsFromFile(i.ToString());
                    }
                }
            }
            catch (Exception ex) { }
        }
        #endregion

        #region Connects to Exchange Online

        /// <summary>
        /// Connect to Exchange Online
        /// </summary>
        private void ConnectToExchangeOnline()
        {
            try
            {
                // Disposing the previous client first; any exception here, such as when no client
                // exists yet, is ignored so the new connection still goes ahead.
                try
                {
                    Client.Dispose();
                }
                catch (Exception ex) { }

                string[] scopes = new string[] { "https://outlook.office.com/EWS.AccessAsUser.All" };

                // Only the first cached account is used for the token request.
                var accounts = pca.GetAccountsAsync().Result;
                // The silent request relies on an account already cached by the application.
                // Forcing a refresh skips the token cache so each connection gets a new access
                // token. Blocking on Result waits on the calling thread. A failure here goes to the
                // caller, which reports it and starts no export with the old client disposed.
                var result = pca.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).WithForceRefresh(true).ExecuteAsync().Result;
                var token = result.AccessToken;

                // The new credential replaces the shared field and is used to build the client
                // below.
                credentials = new OAuthNetworkCredential(token);
                if (credentials != null)
                {
                    Client = ExchangeWebService.EWSClient.GetEWSClient(_authority, credentials);
                }
                else
                    Client = ExchangeWebService.EWSClient.GetEWSClient(_authority, txtEmail.Text, txtPassword.Text);
                // Slash separators match the slash-joined paths that CreateMailboxFolder passes to
                // CreateFolder.
                Client.UseSlashAsFolderSeparator = true;

                // The mailbox info for the address typed in the form supplies the RootUri under
                // which folders are created.
                _MailboxInfo = Client.GetMailboxInfo(txtEmail.Text);
            }
            catch (Exception ex)
            {
                // Rethrowing keeps the original stack trace for the caller that reports the
                // failure.
                throw;
            }
        }

        #endregion

        #region Creates the Folders in Exchange

        /// <summary>
        /// The result goes back through the ref parameter, and on failure it keeps whatever value
        /// the caller passed in.
        /// </summary>
        private void CreateMailboxFolder(int slashIndex, string parentPath, ref ExchangeFolderInfo _CurrentFolderInfo, string SearchTerm, FolderInfo ChildNode, string topParentPath, bool bConfidential, bool chkE, bool chkM, bool chkN, bool chkA, bool chkSchedule, int SelectedNodeType)
        {
            try
            {
                // Remake the Connection
                try
                {
                    Client.Dispose();
                }
                catch (Exception ex) { }

                var scopes = new string[] { "https://outlook.office.com/EWS.AccessAsUser.All" };

                var accounts = pca.GetAccountsAsync().Result;
                var result = pca.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).WithForceRefresh(true).ExecuteAsync().Result;
                var token = result.AccessToken;

                credentials = new OAuthNetworkCredential(token);
                if (credentials != null)
                {
                    Client = ExchangeWebService.EWSClient.GetEWSClient(_authority, credentials);
                }
                else
                    Client = ExchangeWebService.EWSClient.GetEWSClient(_authority, txtEmail.Text, txtPassword.Text);
                Client.UseSlashAsFolderSeparator = true;

                _MailboxInfo = Client.GetMailboxInfo(txtEmail.Text);
                try
                {
                    string parentFolderName = string.Empty;
                    // Only the last segment after the final backslash is used, so "Top\Inbox\Sub"
                    // gives "Sub", and a term with no backslash is used whole.
                    int lastBackSlashIndex = SearchTerm.LastIndexOf(@"\");
                    if (lastBackSlashIndex != -1)
                    {
                        parentFolderName = SearchTerm.Substring(lastBackSlashIndex + 1);
                    }
                    else
                    {
                        parentFolderName = SearchTerm;
                    }

                    // Node type 3 creates no folder and leaves _CurrentFolderInfo unchanged.
                    if (SelectedNodeType == 3)
                    {
                    }
                    else if (SelectedNodeType == 2)
                    {
                        // Stored paths use backslashes and the client expects slashes. For
                        // example, "Inbox\Sub" becomes "Inbox/Sub" and is created under
                        // sourceFileName.
                        string changedParentPath = parentFolderName.Replace(@"\", "/");
                        // With sourceFileName "Backup" and segment "Sub", the folder is created at
                        // "Backup/Sub" under the mailbox root.
                        string FinalParentPath = sourceFileName + @"/" + changedParentPath;
                        // The IPF.Appointment class makes this a calendar folder, so appointments
                        // can be stored in it.
                        _CurrentFolderInfo = Client.CreateFolder(_MailboxInfo.RootUri, FinalParentPath, null, "IPF.Appointment");
                    }
                    else
                    {
                        string changedParentPath = parentFolderName.Replace(@"\", "/");
                        string FinalParentPath = sourceFileName + @"/" + changedParentPath;
                        // Without a folder class, the client creates an ordinary folder.
                        _CurrentFolderInfo = Client.CreateFolder(_MailboxInfo.RootUri, FinalParentPath);
                    }
                }
                catch (System.Exception ex)
                {
                    // Failure to create the folder is logged and flagged in itemsFailed, and the
                    // caller goes on.
                    LogWrite("Folder " + SearchTerm + " was not made in the mailbox: " + ex.Message);
                    itemsFailed = true;
                }
            }
            catch (Exception ex)
            {
                // Reaches here when reconnecting or reading mailbox info fails, and it logs the
                // same message as a folder failure.
                LogWrite("Folder " + SearchTerm + " was not made in the mailbox: " + ex.Message);
                itemsFailed = true;
            }
        }
        #endregion
    }
}
