/*
 * Exercises the window's save paths from end to end. Each test loads sample PSTs into a MainWindow
 * through TestSupport and sets the destination controls. It then calls a private save method by
 * name while every message box is answered, and opens the output with TestSupport.PstEntries to
 * see which folders and messages arrived. The destination text box and its two check boxes choose
 * between one combined PST, one PST per source, and a folder destination. Some tests set the
 * window's fields directly to force a PST split, a clash between two saves, a stop request or an
 * empty destination.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PSTRepairWizard.Tests
{
    public class SaveTests
    {
        [Fact]
        public void SavesAllSourcesIntoOnePstFileLeavingOutUncheckedFolders()
        {
            string output = Path.Combine(TestSupport.NewFolder(), "all.pst");
            using (MainWindow window = TestSupport.LoadWindow("unicode-enron-71-emails.pst", "ansi-one-email.pst"))
            {
                TestSupport.SetDestination(window, output);
                // FindNode loads the Enron sample again, which brings its tree back into the view,
                // so the unchecked node is the one the save walks.
                TreeNode systems = TestSupport.FindNode(window, "unicode-enron-71-emails.pst", "Systems : 7 Items");
                systems.Checked = false;

                // The first message box is read because it announces where the output went; later
                // boxes are only closed.
                List<string> messages = TestSupport.AnsweringMessageBoxes(() => TestSupport.Call(window, "SaveAsPst"));

                Assert.StartsWith(PSTRepairCommonFunctions.mboxFolderCreated, messages.First());
                Dictionary<string, byte[]> entries = TestSupport.PstEntries(output);
                List<string> mails = entries.Keys.Where(k => k.EndsWith(".msg")).ToList();
                // The two sources hold 71 + 1 = 72 messages, and the 7 items under the unchecked
                // Systems folder are left out, leaving 65 .msg entries.
                Assert.Equal(72 - 7, mails.Count);
                // A key ending in a slash is the folder's own entry, so this checks the folder
                // path under the source's name prefix, not just one message inside it.
                Assert.Contains("unicode-enron-71-emails/Top of Personal Folders/lokay-m/MLOKAY (Non-Privileged)/TW-Commercial Group/", entries.Keys);
                Assert.DoesNotContain(entries.Keys, k => k.Contains("/Systems/"));
                // Exactly one .msg lies under the ANSI source's prefix, and its subject proves the
                // message content was copied, not only its name.
                Assert.Equal("Here is a sample message", TestSupport.MsgSubject(entries[mails.Single(k => k.StartsWith("ansi-one-email/"))]));
            }
        }

        [Fact]
        public void SavesOnePstPerSourceIntoAFolder()
        {
            string folder = TestSupport.NewFolder();
            using (MainWindow window = TestSupport.LoadWindow("unicode-calendar-contacts.pst", "ansi-one-email.pst"))
            {
                // With perSource and toFolder both set, the destination is a folder, and each
                // source gets a PST named after its own file inside it.
                TestSupport.SetDestination(window, folder, perSource: true, toFolder: true);

                TestSupport.AnsweringMessageBoxes(() => TestSupport.Call(window, "SaveAsPst"));

                Dictionary<string, byte[]> calendar = TestSupport.PstEntries(Path.Combine(folder, "unicode-calendar-contacts.pst"));
                // Entries in a per-source PST carry no source-name prefix, unlike the combined
                // file in the first test.
                Assert.Contains("Top of Personal Folders/Calendar/0001.msg", calendar.Keys);
                // Contacts are written as vCard text, so the raw entry bytes are decoded as UTF-8
                // and searched for the contact's name line.
                Assert.Contains("FN:contact name 1", System.Text.Encoding.UTF8.GetString(calendar["Top of Personal Folders/Contacts/0002.vcf"]));
                Assert.Single(TestSupport.PstEntries(Path.Combine(folder, "ansi-one-email.pst")).Keys, k => k.EndsWith(".msg"));
            }
        }

        [Theory]
        [InlineData("OnClickExportPSTFile_MO")]
        [InlineData("OnClickExportPST_TAR_File_MO")]
        public void PstFileKindsMakeOnePstPerSourceThatStaysUnpacked(string save)
        {
            string folder = TestSupport.NewFolder();
            using (MainWindow window = TestSupport.LoadWindow("unicode-one-email.pst", "ansi-one-email.pst"))
            {
                TestSupport.SetDestination(window, folder);

                TestSupport.AnsweringMessageBoxes(() => TestSupport.Call(window, save));

                foreach (string name in new[] { "unicode-one-email", "ansi-one-email" })
                    Assert.Single(TestSupport.PstEntries(Path.Combine(folder, name + ".pst", name + ".pst")).Keys, k => k.EndsWith(".msg"));
                // No .tar.gz lands in the destination, which shows the TAR export left its output
                // unpacked.
                Assert.Empty(Directory.GetFiles(folder, "*.tar.gz"));
            }
        }

        [Fact]
        public void PstPastTheSplitSizeContinuesInANewFileWithTheFolderPathRebuilt()
        {
            string folder = TestSupport.NewFolder();
            string full = Path.Combine(folder, "full.pst");
            // SetLength makes a file one byte past 2,147,483,648 bytes (2 GiB) without writing its
            // data, and the test expects that size to count as past the split size.
            using (FileStream sparse = File.Create(full))
                sparse.SetLength(2147483648L + 1);
            using (MainWindow window = TestSupport.LoadWindow("unicode-one-email.pst"))
            {
                Aspose.Email.Storage.Pst.PersonalStorage first = Aspose.Email.Storage.Pst.PersonalStorage.Create(Path.Combine(folder, "out.pst"), Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                // These fields stand in for a save already in progress: the open storage, its
                // path, the oversized file as the current one, the display name and the source
                // being saved.
                TestSupport.SetField(window, "pstStorage", first);
                TestSupport.SetField(window, "pstFilePath", Path.Combine(folder, "out.pst"));
                TestSupport.SetField(window, "currentPstFilePath", full);
                TestSupport.SetField(window, "pstDisplayName", "out");
                TestSupport.SetField(window, "currentSourcePath", TestSupport.Sample("unicode-one-email.pst"));
                // An array is passed so that MethodInfo.Invoke can write by-reference parameters
                // back into it; after the call, slot 0 is expected to hold the folder in the new
                // file.
                object[] arguments = { first.RootFolder, "", "Top of Outlook data file\\Sample1", 8 };

                TestSupport.Call(window, "CheckPstSize", arguments);
                ((Aspose.Email.Storage.Pst.FolderInfo)arguments[0]).AddMessage(Aspose.Email.Mapi.MapiMessage.FromMailMessage(new Aspose.Email.MailMessage { Subject = "next" }, null));
                // The storage now held in pstStorage is disposed before out_1.pst is opened as
                // entries.
                TestSupport.Field<Aspose.Email.Storage.Pst.PersonalStorage>(window, "pstStorage").Dispose();

                // The new file is named with a _1 suffix, and the backslash folder path given in
                // the arguments is rebuilt under the source name, so the message lands at
                // Sample1/0001.msg.
                Assert.Equal("next", TestSupport.MsgSubject(TestSupport.PstEntries(Path.Combine(folder, "out_1.pst"))["unicode-one-email/Top of Outlook data file/Sample1/0001.msg"]));

                // A next file that can't be made leaves the item to the caller, which logs it.
                TestSupport.SetField(window, "currentPstFilePath", full);
                // A directory named out_2.pst takes the place where the next split file would go,
                // so creating that file fails.
                Directory.CreateDirectory(Path.Combine(folder, "out_2.pst"));
                Assert.Throws<System.UnauthorizedAccessException>(() => TestSupport.Call(window, "CheckPstSize", arguments));
            }
        }

        [Fact]
        public void SourceThatCanNotBeSavedIsReportedAfterTheSave()
        {
            // Two separate destinations are used so the two orders of saving don't see each
            // other's leftovers.
            string pstFirst = TestSupport.NewFolder(), foldersFirst = TestSupport.NewFolder();
            using (MainWindow window = TestSupport.LoadWindow("unicode-one-email.pst"))
            {
                // A PST save leaves a file where the folder structure wants the source's folder.
                TestSupport.SetDestination(window, pstFirst, perSource: true, toFolder: true);
                TestSupport.AnsweringMessageBoxes(() => TestSupport.Call(window, "RunSave", 0));
                // The last message after the failed save is FinalMiniDump, and the log in the
                // destination names the source that wasn't saved.
                List<string> messages = TestSupport.AnsweringMessageBoxes(() => TestSupport.Call(window, "RunSave", 2));
                Assert.Equal(Resources.FinalMiniDump, messages.Last());
                Assert.Contains("unicode-one-email.pst was not saved: ", File.ReadAllText(Path.Combine(pstFirst, "PSTRepairWizard.log")));

                // The folder structure leaves a folder where the PST save wants its file.
                TestSupport.SetDestination(window, foldersFirst, perSource: true, toFolder: true);
                TestSupport.AnsweringMessageBoxes(() => TestSupport.Call(window, "RunSave", 2));
                messages = TestSupport.AnsweringMessageBoxes(() => TestSupport.Call(window, "RunSave", 0));
                // Here only the last message is checked: the run ends with the normal completion
                // text.
                Assert.Equal(PSTRepairCommonFunctions.MsgRepairCompleteOpennedFolder, messages.Last());
            }
        }

        [Fact]
        public void StoppedSaveEndsWithTheStoppedMessageAndEmptyDestinationIsRefused()
        {
            string output = Path.Combine(TestSupport.NewFolder(), "stopped.pst");
            using (MainWindow window = TestSupport.LoadWindow("unicode-one-email.pst"))
            {
                TestSupport.SetDestination(window, "");
                // The click handler is called with a null sender and null event arguments. With no
                // destination, exactly one message box is expected.
                Assert.Equal(new[] { "Please choose where to save." }, TestSupport.AnsweringMessageBoxes(() => TestSupport.Call(window, "btnSave_Click", null, null)));

                TestSupport.SetDestination(window, output);
                // Setting the stop flag before the save starts lets the PST be created, with its
                // folder message first, while no message is written into it.
                TestSupport.SetField(window, "stopRequested", true);
                List<string> messages = TestSupport.AnsweringMessageBoxes(() => TestSupport.Call(window, "SaveAsPst"));

                Assert.StartsWith(PSTRepairCommonFunctions.MsgFolderCreated, messages.First());
                Assert.DoesNotContain(TestSupport.PstEntries(output).Keys, k => k.EndsWith(".msg"));
            }
        }
    }
}
