using System.Collections.Generic;

namespace PSTRepairWizard
{
    /// <summary>
    /// A folder of the PST: its node (Identifier, the folder's NID) and data, or, with Identifier
    /// 0, a made-up folder of items found by their data block ids (LostEmailIdentifiers).
    /// </summary>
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
        public long DataIdentifier;
        public long SubnodeIdentifier;
        public List<long> LostEmailIdentifiers = new List<long>();
        public int MessageCount;
        public List<PSTRepairTreeItem> SubFolders;

        public PSTRepairTreeItem(ref PSTRepairReader pstObj)
        {
        }

        public PSTRepairTreeItem(List<long> lostEmailIdentifiers, ref PSTRepairReader pstObj)
        {
            LostEmailIdentifiers = lostEmailIdentifiers;
        }

        private PSTRepairTreeItem(_64Bit_DescriptorItem descriptor)
        {
            Identifier = descriptor.identifier;
            DataIdentifier = descriptor.offsetItemIdentifier;
            SubnodeIdentifier = descriptor.localDescriptorsOffsetIndex;
        }

        /// <summary>
        /// The root folder of the file (NID_ROOT_FOLDER); null when its node is lost.
        /// </summary>
        public PSTRepairTreeItem GetRootFolderItem(ref PSTRepairReader pstObj)
        {
            _64Bit_DescriptorItem descriptor;
            if (!pstObj.GetDescriptor(PSTRepairReader.NID_ROOT_FOLDER, out descriptor))
                return new PSTRepairTreeItem(ref pstObj);
            return new PSTRepairTreeItem(descriptor);
        }

        /// <summary>
        /// The normal folders (NID type 2) whose parent is this folder, in NID order.
        /// </summary>
        public List<PSTRepairTreeItem> GetChildrenFolders(ref PSTRepairReader pstObj)
        {
            List<PSTRepairTreeItem> children = new List<PSTRepairTreeItem>();
            if (Identifier == 0)
                return children;
            foreach (_64Bit_DescriptorItem descriptor in pstObj.GetDescriptorGroup(Identifier))
                if ((descriptor.identifier & 0x1F) == 2 && descriptor.identifier != Identifier)
                    children.Add(new PSTRepairTreeItem(descriptor));
            return children;
        }

        /// <summary>
        /// The folder's display name.
        /// </summary>
        public string GetFolderItemName(ref PSTRepairReader pstObj)
        {
            return PSTRepairReader.GetString(pstObj.ReadProperties(DataIdentifier, SubnodeIdentifier), 0x3001) ?? "";
        }

        public void Get32BitSubFolders(ref PSTRepairReader pstObj)
        {
            SubFolders = GetChildrenFolders(ref pstObj);
        }

        public void Get64BitSubFolders(ref PSTRepairReader pstObj)
        {
            SubFolders = GetChildrenFolders(ref pstObj);
        }

        public List<PSTRepairTreeItem> Get32BitChildItems(ref PSTRepairReader pstObj)
        {
            return SubFolders ?? GetChildrenFolders(ref pstObj);
        }

        public List<PSTRepairTreeItem> Get64BitChildItems(ref PSTRepairReader pstObj)
        {
            return SubFolders ?? GetChildrenFolders(ref pstObj);
        }
    }
}
