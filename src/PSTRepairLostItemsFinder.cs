/*
 * Collects the block ids of message property contexts that nothing in the file points to, and
 * files them by item kind into four lists. PSTTableItemCounting first gathers one set of
 * referenced block ids from three sources: each descriptor's data block, each id an XBLOCK lists,
 * and the data blocks named by the subnodes read from blocks with bit 1 set. Every table and array
 * block outside that set is then read. Only those whose heap is a property context (client 0xBC)
 * are kept, sorted by their message class. The reader must already have read its file, since its
 * block and descriptor maps are used as they stand.
 */
using System.Collections.Generic;
using static PSTRepairWizard.PSTRepairTreeItem;

namespace PSTRepairWizard
{
    /// <summary>
    /// Finds the items whose data no node refers to any more: message property contexts among the
    /// heap blocks (or XBLOCKs) that no descriptor, XBLOCK or subnode names.
    /// </summary>
    public class PSTRepairLostItemsFinder
    {
        public List<long> emailsIdentifiers = new List<long>();
        public List<long> appointmentIdentifiers = new List<long>();
        public List<long> contactsIdentifiers = new List<long>();
        public List<long> tasksIdentifiers = new List<long>();

        public void PSTTableItemCounting(PSTRepairReader pstObj)
        {
            // Bit 0 is masked off on every id so the set compares equal to the block keys, which
            // AddBlock also stores with bit 0 cleared.
            HashSet<long> referenced = new HashSet<long>();
            foreach (long parent in GetGroupKeys(pstObj))
                foreach (_64Bit_DescriptorItem descriptor in pstObj.GetDescriptorGroup(parent))
                    referenced.Add(descriptor.offsetItemIdentifier & ~1L);
            foreach (PSTRepairArrayBlocks array in pstObj.PstArrayBlocks.Values)
                foreach (ulong item in array.arrayItems)
                    referenced.Add((long)item & ~1L);
            // Only ids with bit 1 set are read as subnode trees, and the data block of each
            // subnode found counts as referenced.
            foreach (long bid in pstObj.PstOtherBlocks.Keys)
                if ((bid & 2) != 0)
                    foreach (_64Bit_DescriptorItem subnode in pstObj.ReadSubnodes(bid).Values)
                        referenced.Add(subnode.offsetItemIdentifier & ~1L);

            List<long> candidates = new List<long>(pstObj.PstTableBlocks.Keys);
            candidates.AddRange(pstObj.PstArrayBlocks.Keys);
            foreach (long bid in candidates)
            {
                if (referenced.Contains(bid))
                    continue;
                List<byte[]> blocks = pstObj.ReadNodeBlocks(bid);
                if (PSTRepairReader.GetHeapClient(blocks) != 0xBC)
                    continue;
                // Property 0x001A is read as the message class; an item without one maps to None,
                // matches no case and is dropped.
                switch (PSTRepairMessageItems.GetItemType(PSTRepairReader.GetString(pstObj.ReadProperties(blocks, 0), 0x001A)))
                {
                    case PSTRepairItemType.Email: emailsIdentifiers.Add(bid); break;
                    case PSTRepairItemType.Appointment: appointmentIdentifiers.Add(bid); break;
                    case PSTRepairItemType.Contact: contactsIdentifiers.Add(bid); break;
                    case PSTRepairItemType.Task: tasksIdentifiers.Add(bid); break;
                }
            }
        }

        private static List<long> GetGroupKeys(PSTRepairReader pstObj)
        {
            List<long> keys = new List<long>();
            if (pstObj._32Bit_DescriptorItems != null)
                foreach (int key in pstObj._32Bit_DescriptorItems.Keys)
                    keys.Add(key);
            if (pstObj._64Bit_DescriptorItems != null)
                keys.AddRange(pstObj._64Bit_DescriptorItems.Keys);
            return keys;
        }
    }
}
