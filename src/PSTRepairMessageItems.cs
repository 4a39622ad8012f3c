using System.Collections.Generic;
using static PSTRepairWizard.PSTRepairTreeItem;

namespace PSTRepairWizard
{
    /// <summary>
    /// The items of one folder, each as a descriptor (NID, data block id, subnode block id); an
    /// item found only by its data block id has NID 0 and no subnodes.
    /// </summary>
    public class PSTRepairMessageItems
    {
        public List<_64Bit_DescriptorItem> EmailItems;
        private PSTRepairReader pstObj;

        public PSTRepairMessageItems(ref PSTRepairReader pstObj)
        {
            this.pstObj = pstObj;
        }

        public PSTRepairMessageItems(ref PSTRepairReader pstObj, PSTRepairTreeItem folder)
        {
            this.pstObj = pstObj;
        }

        /// <summary>
        /// The messages whose parent is the folder: NIDs inside the window the tree builder uses.
        /// </summary>
        public void ReadEmailItems(int folderIdentifier)
        {
            EmailItems = new List<_64Bit_DescriptorItem>();
            foreach (_64Bit_DescriptorItem item in pstObj.GetDescriptorGroup(folderIdentifier))
                if (item.identifier < (2048 * 1056) && item.identifier > (2048 * 512))
                    EmailItems.Add(item);
        }

        public void ReadEmailItems(List<long> itemIdentifiers)
        {
            EmailItems = new List<_64Bit_DescriptorItem>();
            foreach (long identifier in itemIdentifiers)
            {
                _64Bit_DescriptorItem item = new _64Bit_DescriptorItem();
                item.offsetItemIdentifier = identifier;
                EmailItems.Add(item);
            }
        }

        /// <summary>
        /// The kind of the folder's items, taken from the first item's message class.
        /// </summary>
        public PSTRepairItemType GetPSTAllObjectType()
        {
            _64Bit_DescriptorItem item = EmailItems[0];
            return GetItemType(PSTRepairReader.GetString(pstObj.ReadProperties(item.offsetItemIdentifier, item.localDescriptorsOffsetIndex), 0x001A));
        }

        /// <summary>
        /// The kind of an item by its message class: None for no message class.
        /// </summary>
        public static PSTRepairItemType GetItemType(string messageClass)
        {
            if (string.IsNullOrEmpty(messageClass))
                return PSTRepairItemType.None;
            messageClass = messageClass.ToUpperInvariant();
            if (messageClass.StartsWith("IPM.APPOINTMENT"))
                return PSTRepairItemType.Appointment;
            if (messageClass.StartsWith("IPM.CONTACT") || messageClass.StartsWith("IPM.DISTLIST"))
                return PSTRepairItemType.Contact;
            if (messageClass.StartsWith("IPM.TASK"))
                return PSTRepairItemType.Task;
            return PSTRepairItemType.Email;
        }

        /// <summary>
        /// The display name of the message store.
        /// </summary>
        public string GetMessageItemName()
        {
            return PSTRepairReader.GetString(pstObj.ReadNodeProperties(PSTRepairReader.NID_MESSAGE_STORE), 0x3001) ?? "";
        }
    }
}
