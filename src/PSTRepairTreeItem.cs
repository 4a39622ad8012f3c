using System;
using System.Collections.Generic;

namespace PSTRepairWizard
{
    public class PSTRepairTreeItem
    {
        public enum PSTRepairItemType
        {
            None,
            Email,
            Appointment,
            Contact,
            Task
        }

        public long Identifier;
        public List<long> LostEmailIdentifiers = new List<long>();
        public int MessageCount;

        public PSTRepairTreeItem(ref PSTRepairReader pstObj)
        {
        }

        public PSTRepairTreeItem(List<long> lostEmailIdentifiers, ref PSTRepairReader pstObj)
        {
            LostEmailIdentifiers = lostEmailIdentifiers;
        }

        public PSTRepairTreeItem GetRootFolderItem(ref PSTRepairReader pstObj) { throw new NotImplementedException(); }
        public List<PSTRepairTreeItem> GetChildrenFolders(ref PSTRepairReader pstObj) { throw new NotImplementedException(); }
        public string GetFolderItemName(ref PSTRepairReader pstObj) { throw new NotImplementedException(); }
        public void Get32BitSubFolders(ref PSTRepairReader pstObj) { throw new NotImplementedException(); }
        public void Get64BitSubFolders(ref PSTRepairReader pstObj) { throw new NotImplementedException(); }
        public List<PSTRepairTreeItem> Get32BitChildItems(ref PSTRepairReader pstObj) { throw new NotImplementedException(); }
        public List<PSTRepairTreeItem> Get64BitChildItems(ref PSTRepairReader pstObj) { throw new NotImplementedException(); }
    }
}
