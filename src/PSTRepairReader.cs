using System;
using System.Collections.Generic;

namespace PSTRepairWizard
{
    public enum PSTRepairType
    {
        ThirtyTwo,
        SixtyFour
    }

    public class PSTRepairReader
    {
        public static PSTRepairType PstType;
        public SortedDictionary<int, SortedDictionary<int, _32Bit_DescriptorItem>> _32Bit_DescriptorItems;
        public SortedDictionary<long, SortedDictionary<long, _64Bit_DescriptorItem>> _64Bit_DescriptorItems;
        public SortedDictionary<long, PSTRepairTableBlocks> PstTableBlocks;
        public SortedDictionary<long, PSTRepairOtherBlocks> PstOtherBlocks;
        public SortedDictionary<long, PSTRepairArrayBlocks> PstArrayBlocks;
        public PSTRepairCustomTreeNode PstTree;

        public PSTRepairReader()
        {
        }

        public bool ReadFile(string path)
        {
            throw new NotImplementedException();
        }

        public void OpenFile()
        {
            throw new NotImplementedException();
        }

        public void CloseFile()
        {
        }
    }
}
