/*
 * Checks how PST files are scanned into trees. ANSI and Unicode samples are loaded through the
 * window, and the tests check the file type, node texts, item counts, icons and check states.
 * Loading a file a second time must give back its earlier tree and leave the other files' block
 * tables alone. Other tests drop the message descriptors from a reader to see the message
 * recovered, give the controller a file that isn't a PST, and save a reader's block tables to a
 * StorageFile record and read them back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PSTRepairWizard.GUI;
using Xunit;

namespace PSTRepairWizard.Tests
{
    public class ScanTests
    {
        private static IEnumerable<TreeNode> All(TreeNode node)
        {
            // Yields the node first and then each subtree in turn, so the whole tree comes out in
            // depth-first preorder.
            return new[] { node }.Concat(node.Nodes.Cast<TreeNode>().SelectMany(All));
        }

        private static PSTRepairCustomTreeNode Scan(MainWindow window, string sample)
        {
            TestSupport.Call(window, "LoadSourceFile", TestSupport.Sample(sample));
            // The tree is taken from the controller's current PST object, which is the file that
            // LoadSourceFile just loaded or brought back.
            return TestSupport.Field<PSTRepairFormController>(window, "objFormController")._PstObj.PstTree;
        }

        [Fact]
        public void ScansAnsiAndUnicodeFilesAndBringsEachTreeBack()
        {
            using (MainWindow window = new MainWindow())
            {
                PSTRepairCustomTreeNode ansi = Scan(window, "ansi-one-email.pst");
                // PstType is static on the reader, so it reflects the file loaded last.
                Assert.Equal(PSTRepairType.ThirtyTwo, PSTRepairReader.PstType);
                Assert.Equal("sample2", ansi.Text);
                Assert.Contains(All(ansi), n => n.Text == "Sample2 : 1 Items");

                PSTRepairCustomTreeNode enron = Scan(window, "unicode-enron-71-emails.pst");
                Assert.Equal(PSTRepairType.SixtyFour, PSTRepairReader.PstType);
                int enronBlocks = TestSupport.Field<PSTRepairFormController>(window, "objFormController")._PstObj.PstTableBlocks.Count;
                List<TreeNode> nodes = All(enron).ToList();
                // Every node of a freshly scanned tree is expected to start checked.
                Assert.All(nodes, n => Assert.True(n.Checked));
                Assert.Contains(nodes, n => n.Text == "TW-Commercial Group : 14 Items");
                // Each " : N Items" suffix is read with the regex, and the counts across the whole
                // tree add up to the file's 71 emails.
                Assert.Equal(71, nodes.Select(n => Regex.Match(n.Text, @" : (\d+) Items$")).Where(m => m.Success).Sum(m => int.Parse(m.Groups[1].Value)));

                PSTRepairCustomTreeNode calendar = Scan(window, "unicode-calendar-contacts.pst");
                // Calendar and contact folders get their own image indexes, 2 and 3.
                Assert.Equal(2, All(calendar).Single(n => n.Text == "Calendar : 1 Items").ImageIndex);
                Assert.Equal(3, All(calendar).Single(n => n.Text.StartsWith("Contacts : ")).ImageIndex);

                // Choosing a loaded file again brings back its own tree and file type.
                Assert.Same(ansi, Scan(window, "ansi-one-email.pst"));
                Assert.Equal(PSTRepairType.ThirtyTwo, PSTRepairReader.PstType);
                // Three files were loaded and one was loaded twice, so the list still holds three
                // entries.
                Assert.Equal(3, TestSupport.Field<List<string>>(window, "sourceFiles").Count);

                // A file added after an earlier one was brought back leaves the other files' blocks whole.
                Scan(window, "unicode-one-email.pst");
                Scan(window, "unicode-enron-71-emails.pst");
                // The Enron block count taken before is compared with the count after another file
                // is added and Enron is brought back.
                Assert.Equal(enronBlocks, TestSupport.Field<PSTRepairFormController>(window, "objFormController")._PstObj.PstTableBlocks.Count);
            }
        }

        [Fact]
        public void MessageWhoseDescriptorIsLostIsRecovered()
        {
            using (MainWindow window = new MainWindow())
            {
                PSTRepairReader reader = new PSTRepairReader();
                Assert.True(reader.ReadFile(TestSupport.Sample("unicode-one-email.pst")));
                foreach (var group in reader._64Bit_DescriptorItems.Values)
                    foreach (long nid in group.Keys.Where(k => (k & 0x1F) == 4).ToList())
                        group.Remove(nid);

                PSTRepairCustomTreeNode tree = new PSTRepairTreeBuilder(ref reader).BuildTree();

                // With those descriptors gone, the one email shows up in a top-level Recovered
                // Email Items folder and not under Sample1.
                Assert.Contains(tree.Nodes.Cast<TreeNode>(), n => n.Text == "Recovered Email Items : 1 Items");
                Assert.DoesNotContain(All(tree), n => n.Text.StartsWith("Sample1 :"));
                reader.CloseFile();
            }
        }

        [Fact]
        public void FileThatIsNotAPstGivesNoTree()
        {
            string path = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(path, "This is a text file, not a PST.");
            // A text file gives the controller no tree, and null is returned rather than an
            // exception.
            Assert.Null(new PSTRepairFormController()._AddPSTFile(path));
            System.IO.File.Delete(path);
        }

        [Fact]
        public void StorageFileKeepsTheBlockTablesOfAFile()
        {
            PSTRepairReader reader = new PSTRepairReader();
            Assert.True(reader.ReadFile(TestSupport.Sample("unicode-enron-71-emails.pst")));
            reader.CloseFile();
            // Snapshots are taken as tuples, and array items are joined into strings, so
            // Assert.Equal later compares values and not object references.
            var tables = reader.PstTableBlocks.ToDictionary(p => p.Key, p => (p.Value.startOffset, p.Value.dataSize, p.Value.encType));
            var others = reader.PstOtherBlocks.ToDictionary(p => p.Key, p => (p.Value.startOffset, p.Value.dataSize));
            var arrays = reader.PstArrayBlocks.ToDictionary(p => p.Key, p => (p.Value.lcbTotal, string.Join(",", p.Value.arrayItems)));
            Assert.NotEmpty(arrays);

            StorageFile.InitializeVramWriting();
            // SaveRecord stores the tables under key "0" and empties them from the reader
            // (PstTableBlocks becomes null), and ReadRecord fills them in again from that key.
            StorageFile.SaveRecord(ref reader, "0");
            Assert.Null(reader.PstTableBlocks);
            StorageFile.ReadRecord("0", ref reader);

            Assert.Equal(tables, reader.PstTableBlocks.ToDictionary(p => p.Key, p => (p.Value.startOffset, p.Value.dataSize, p.Value.encType)));
            Assert.Equal(others, reader.PstOtherBlocks.ToDictionary(p => p.Key, p => (p.Value.startOffset, p.Value.dataSize)));
            Assert.Equal(arrays, reader.PstArrayBlocks.ToDictionary(p => p.Key, p => (p.Value.lcbTotal, string.Join(",", p.Value.arrayItems))));
            StorageFile.DeleteFile();
        }
    }
}
