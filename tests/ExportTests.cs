/*
 * Runs the main window's save commands end to end and checks the files they leave behind. Each
 * test loads a sample PST through TestSupport, points the destination at a new folder, calls one
 * save handler by name inside TestSupport.AnsweringMessageBoxes, and then inspects what was
 * written under the subfolder named after the sample. PDF output is read back through the external
 * pdftotext tool, so that tool must be on the path. Other formats are read as plain text, or, for
 * .msg files, through TestSupport.MsgSubject.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace PSTRepairWizard.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Runs one of the window's saves in other formats into a new folder; returns the folder
        /// the source's output went to.
        /// </summary>
        private static string Export(string save, string sample, string uncheckedFolder = null)
        {
            string folder = TestSupport.NewFolder();
            using (MainWindow window = TestSupport.LoadWindow(sample))
            {
                TestSupport.SetDestination(window, folder);
                // The node is looked up by sample name and tree text and unchecked before the save
                // runs, so the save treats that folder as left out.
                if (uncheckedFolder != null)
                    TestSupport.FindNode(window, sample, uncheckedFolder).Checked = false;
                TestSupport.AnsweringMessageBoxes(() => TestSupport.Call(window, save));
            }
            // Every save is expected to put its tree under the destination plus the sample's file
            // name, e.g. folder/ansi-one-email.pst/.
            return Path.Combine(folder, sample);
        }

        private static string PdfText(string path)
        {
            // The "-" output argument makes pdftotext write to standard output, which is read to
            // the end here. The path is quoted so that spaces in it survive.
            using (Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + path + "\" -") { RedirectStandardOutput = true, UseShellExecute = false }))
                return pdftotext.StandardOutput.ReadToEnd();
        }

        /// <summary>
        /// Path inside the ANSI sample's output. It ends in '/' so a file name can be appended
        /// directly.
        /// </summary>
        private const string Sample2 = "Top of Outlook data file/Sample2/";

        [Fact]
        public void PdfAllInOneWritesOnePdfPerFolderLeavingOutUncheckedFolders()
        {
            string output = Export("OnClickExportPDFAllInOne_MO", "unicode-enron-71-emails.pst", "Systems : 7 Items");

            string mlokay = Path.Combine(output, "Top of Personal Folders/lokay-m/MLOKAY (Non-Privileged)");
            string text = PdfText(Path.Combine(mlokay, "TW-Commercial Group/TW-Commercial Group.pdf"));
            // Each email in the folder's PDF has one Date line in ISO form, so counting matches
            // counts emails: 14 for this folder.
            Assert.Equal(14, System.Text.RegularExpressions.Regex.Matches(text, @"Date: \d{4}-\d\d-\d\dT").Count);
            Assert.Contains("Subject: New OBA's", text);
            // Splitting on any whitespace and checking word by word keeps the test passing when
            // pdftotext wraps the Cc line.
            string[] words = text.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
            Assert.All("Cc: jacammarano@pplweb.com <jacammarano@pplweb.com>; baveety@pplweb.com <baveety@pplweb.com>".Split(' '), word => Assert.Contains(word, words));
            Assert.False(Directory.Exists(Path.Combine(mlokay, "Systems")));
            // Four PDFs across the whole tree; the unchecked Systems folder contributes none.
            Assert.Equal(4, Directory.GetFiles(output, "*.pdf", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void FolderStructureWritesMsgFilesInTheFolderTree()
        {
            string output = Export("OnClickExportFolderStructure_MO", "ansi-one-email.pst");

            Assert.Equal("Here is a sample message", TestSupport.MsgSubject(File.ReadAllBytes(Path.Combine(output, Sample2 + "Here is a sample message.msg"))));
        }

        [Fact]
        public void EmailWritesEveryMsgFileStraightInTheSourceFolder()
        {
            string output = Export("OnClickExportEmail_MO", "unicode-enron-71-emails.pst");

            // All 71 emails land flat in the output folder, and no subfolders are made.
            Assert.Equal(71, Directory.GetFiles(output, "*.msg").Length);
            Assert.Empty(Directory.GetDirectories(output));
        }

        [Fact]
        public void FastaWritesARecordForEachEmailOfAFolder()
        {
            string output = Export("OnClickExportFasta_MO", "ansi-one-email.pst");

            string[] lines = File.ReadAllLines(Path.Combine(output, Sample2 + "Sample2.fasta"));
            // A record is a '>' line holding the subject, followed by the body text.
            Assert.Equal(">Here is a sample message", lines[0]);
            Assert.StartsWith("With a sample attachment.", lines[1]);
        }

        [Fact]
        public void EmailPdfWritesAPdfForEachEmail()
        {
            string output = Export("OnClickExportEmailPDF_MO", "ansi-one-email.pst");

            string text = PdfText(Path.Combine(output, Sample2 + "Here is a sample message.pdf"));
            Assert.Contains("Subject: Here is a sample message", text);
            Assert.Contains("my daughter and our puppy", text);
        }

        [Fact]
        public void PrpfListsEachPropertyTheReaderRead()
        {
            string output = Export("OnClickExportPRPFFile_MO", "ansi-one-email.pst");

            string[] lines = File.ReadAllLines(Path.Combine(output, Sample2 + "Here is a sample message.prpf"));
            // Each line reads tag, then type in parentheses, then value. The type repeats the
            // tag's low 16 bits, e.g. 0x0037001E gives 0x001E.
            Assert.Contains(lines, l => l.StartsWith("0x0037001E (0x001E): ") && l.EndsWith("Here is a sample message"));
            Assert.Contains("0x00390040 (0x0040): 2010-03-15T17:12:05.0000000Z", lines);
        }

        [Fact]
        public void HtmlWritesTheHeaderThenTheHtmlBody()
        {
            string output = Export("OnClickExportHtml_MO", "ansi-one-email.pst");

            string html = File.ReadAllText(Path.Combine(output, Sample2 + "Here is a sample message.html"));
            // The header comes first, inside pre, with its angle brackets HTML-escaped.
            Assert.StartsWith("<pre>From: Terry Mahaffey &lt;terrymah@microsoft.com&gt;", html);
            // The header block ends after the Subject line; the closing pre and a CRLF come before
            // the HTML body starts.
            Assert.Contains("Subject: Here is a sample message</pre>\r\n<html", html);
        }
    }
}
