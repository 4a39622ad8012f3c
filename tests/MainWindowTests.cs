/*
 * Builds the main window without loading a file and checks its layout: a tree view with check
 * boxes and a Save group box with its format list, four options and a Stop button. The assembly
 * attribute runs every test here one at a time, since Office365Tests sets a process-wide
 * environment variable.
 */
using System.Linq;
using System.Windows.Forms;
using PSTRepairWizard;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PSTRepairWizard.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void MainWindowHoldsTreeViewAndSavePanel()
        {
            using (MainWindow window = new MainWindow())
            {
                TreeView tree = window.Controls.OfType<TreeView>().Single();
                Assert.True(tree.CheckBoxes);
                GroupBox save = window.Controls.OfType<GroupBox>().Single(g => g.Text == "Save");
                ComboBox format = save.Controls.OfType<ComboBox>().First();
                // The first combo box in the group is taken to be the format list, which offers
                // ten entries.
                Assert.Equal(10, format.Items.Count);
                Assert.Equal(4, save.Controls.OfType<CheckBox>().Count());
                Assert.Contains(save.Controls.OfType<Button>(), b => b.Text == "Stop");
            }
        }
    }
}
