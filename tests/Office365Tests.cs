/*
 * Loads two samples and exports the checked folders to a mailbox. The EWS_STANDIN_FOLDER variable
 * places that mailbox under a new folder, and the test then reads one directory per source PST.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PSTRepairWizard.Tests
{
    public class Office365Tests
    {
        [Fact]
        public void ExportCopiesTheCheckedFoldersIntoTheMailboxUnderEachSource()
        {
            string mailboxes = TestSupport.NewFolder();
            // Set before the window is built and cleared in finally, so later tests never see it.
            Environment.SetEnvironmentVariable("EWS_STANDIN_FOLDER", mailboxes);
            try
            {
                using (MainWindow window = TestSupport.LoadWindow("unicode-calendar-contacts.pst", "ansi-one-email.pst"))
                {
                    TestSupport.Field<TextBox>(window, "txtEmail").Text = "user@example.com";

                    var messages = TestSupport.AnsweringMessageBoxes(() => TestSupport.Call(window, "ExportToOffice365"));

                    // Exactly one message box is shown: the completion text followed by the
                    // mailbox address.
                    Assert.Equal(new[] { Resources.MergeMBOXProceCompl + Resources.msgSavedInMerge + "user@example.com" }, messages);
                    string mailbox = Path.Combine(mailboxes, "user@example.com");
                    string calendar = Path.Combine(mailbox, "unicode-calendar-contacts.pst/Top of Personal Folders/Calendar");
                    // A folder's container class is stored in its .folderclass file, and items are
                    // numbered per folder starting at 0001.
                    Assert.Equal("IPF.Appointment", File.ReadAllText(Path.Combine(calendar, ".folderclass")));
                    string appointment = File.ReadAllText(Path.Combine(calendar, "0001.ics"));
                    Assert.Contains("SUMMARY:Test appointment\r\n", appointment);
                    Assert.Contains("DTSTART:20160802T150000Z\r\nDTEND:20160802T153000Z\r\n", appointment);
                    // The calendar sample's Contacts folder is not written to the mailbox.
                    Assert.False(Directory.Exists(Path.Combine(mailbox, "unicode-calendar-contacts.pst/Top of Personal Folders/Contacts")));
                    Assert.Equal("Here is a sample message", TestSupport.MsgSubject(File.ReadAllBytes(Path.Combine(mailbox, "ansi-one-email.pst/Top of Outlook data file/Sample2/0001.msg"))));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("EWS_STANDIN_FOLDER", null);
            }
        }
    }
}
