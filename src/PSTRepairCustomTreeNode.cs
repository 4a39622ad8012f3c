using System.Windows.Forms;
using static PSTRepairWizard.PSTRepairTreeItem;

namespace PSTRepairWizard
{
    /// <summary>
    /// A folder of the tree view, with the folder it shows and the kind of its items.
    /// </summary>
    public class PSTRepairCustomTreeNode : TreeNode
    {
        public PSTRepairTreeItem treeItem;
        public PSTRepairItemType itemsType;

        public PSTRepairCustomTreeNode(string text, PSTRepairTreeItem treeItem, PSTRepairItemType itemsType) : base(text)
        {
            this.treeItem = treeItem;
            this.itemsType = itemsType;
        }
    }
}
