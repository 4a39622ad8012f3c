using System;
using System.Collections.Generic;
using static PSTRepairWizard.PSTRepairTreeItem;

namespace PSTRepairWizard
{
    public class PSTRepairMessageItems
    {
        public List<_64Bit_DescriptorItem> EmailItems;

        public PSTRepairMessageItems(ref PSTRepairReader pstObj) { }
        public PSTRepairMessageItems(ref PSTRepairReader pstObj, PSTRepairTreeItem folder) { }
        public void ReadEmailItems(int folderIdentifier) { throw new NotImplementedException(); }
        public void ReadEmailItems(List<long> itemIdentifiers) { throw new NotImplementedException(); }
        public PSTRepairItemType GetPSTAllObjectType() { throw new NotImplementedException(); }
        public string GetMessageItemName() { throw new NotImplementedException(); }
    }
}
