/*
 * Parses a PST file into in-memory maps and reads node data from it on demand. ReadFile checks the
 * header, then walks the block B-tree, sorting each block into the table, other or array map, and
 * then the node B-tree, grouping descriptors by parent; every other read depends on these maps
 * being filled. Node data flows from ReadNodeBlocks, which expands array blocks and decodes, into
 * the heap readers and on to ReadProperties and ReadTable, which return byte maps keyed by tag.
 * Subnodes are read only when a value needs them. The stream stays open between calls, and the
 * static PstType is overwritten by whichever reader last opened a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PSTRepairWizard
{
    /// <summary>
    /// The width of the file's ids and offsets, chosen from the header version.
    /// </summary>
    public enum PSTRepairType
    {
        ThirtyTwo,
        SixtyFour
    }

    /// <summary>
    /// Reads a PST file's own structures: the header, the block and node B-trees, blocks, heaps,
    /// property contexts and table contexts. ANSI files (wVer 14, 15) use the 32-bit structures,
    /// Unicode files (wVer 23) the 64-bit ones. Descriptors are grouped by the NID of their parent.
    /// </summary>
    public class PSTRepairReader
    {
        /// <summary>
        /// Static, so every reader shares it; ReadFile and OpenFile set it to their own file's
        /// type, and the last call wins.
        /// </summary>
        public static PSTRepairType PstType;
        /// <summary>
        /// Descriptors keyed first by parent NID, then by their own NID; only the map for the
        /// file's type is created, the other stays null.
        /// </summary>
        public SortedDictionary<int, SortedDictionary<int, _32Bit_DescriptorItem>> _32Bit_DescriptorItems;
        public SortedDictionary<long, SortedDictionary<long, _64Bit_DescriptorItem>> _64Bit_DescriptorItems;
        /// <summary>
        /// Blocks whose decoded data starts a heap, keyed by block id with bit 0 cleared.
        /// </summary>
        public SortedDictionary<long, PSTRepairTableBlocks> PstTableBlocks;
        /// <summary>
        /// Every block that is neither a heap start nor an XBLOCK, internal blocks of other types
        /// included.
        /// </summary>
        public SortedDictionary<long, PSTRepairOtherBlocks> PstOtherBlocks;
        /// <summary>
        /// XBLOCKs, each holding the ids it lists, in order.
        /// </summary>
        public SortedDictionary<long, PSTRepairArrayBlocks> PstArrayBlocks;
        public PSTRepairCustomTreeNode PstTree;

        public const int NID_MESSAGE_STORE = 0x21;
        public const int NID_NAME_TO_ID_MAP = 0x61;
        public const int NID_ROOT_FOLDER = 0x122;
        public const int PT_UNICODE = 0x1F;
        public const int PT_STRING8 = 0x1E;
        public const int PT_BINARY = 0x102;

        public string FilePath;
        /// <summary>
        /// The header's encoding byte, passed to Decode: 1 and 2 select the two decodings, and any
        /// other value leaves data as stored.
        /// </summary>
        public byte CryptMethod;
        /// <summary>
        /// This reader's own type; PstType is copied from it because the static may have been set
        /// by another reader.
        /// </summary>
        private PSTRepairType fileType;
        private FileStream stream;
        /// <summary>
        /// Filled on the first GetNamedPropertyId call, keyed by "guid:lid".
        /// </summary>
        private Dictionary<string, int> namedProperties;

        // [MS-PST] 5.1: mpbbR, then mpbbS; mpbbI, the inverse of mpbbR, is made from it.
        private static readonly byte[] mpbbR = {
            65, 54, 19, 98, 168, 33, 110, 187, 244, 22, 204, 4, 127, 100, 232, 93, 30, 242, 203, 42, 116, 197, 94, 53, 210, 149, 71, 158, 150, 45, 154, 136,
            76, 125, 132, 63, 219, 172, 49, 182, 72, 95, 246, 196, 216, 57, 139, 231, 35, 59, 56, 142, 200, 193, 223, 37, 177, 32, 165, 70, 96, 78, 156, 251,
            170, 211, 86, 81, 69, 124, 85, 0, 7, 201, 43, 157, 133, 155, 9, 160, 143, 173, 179, 15, 99, 171, 137, 75, 215, 167, 21, 90, 113, 102, 66, 191,
            38, 74, 107, 152, 250, 234, 119, 83, 178, 112, 5, 44, 253, 89, 58, 134, 126, 206, 6, 235, 130, 120, 87, 199, 141, 67, 175, 180, 28, 212, 91, 205,
            226, 233, 39, 79, 195, 8, 114, 128, 207, 176, 239, 245, 40, 109, 190, 48, 77, 52, 146, 213, 14, 60, 34, 50, 229, 228, 249, 159, 194, 209, 10, 129,
            18, 225, 238, 145, 131, 118, 227, 151, 230, 97, 138, 23, 121, 164, 183, 220, 144, 122, 92, 140, 2, 166, 202, 105, 222, 80, 26, 17, 147, 185, 82, 135,
            88, 252, 237, 29, 55, 73, 27, 106, 224, 41, 51, 153, 189, 108, 217, 148, 243, 64, 84, 111, 240, 198, 115, 184, 214, 62, 101, 24, 68, 31, 221, 103,
            16, 241, 12, 25, 236, 174, 3, 161, 20, 123, 169, 11, 255, 248, 163, 192, 162, 1, 247, 46, 188, 36, 104, 117, 13, 254, 186, 47, 181, 208, 218, 61 };
        /// <summary>
        /// Used only by the cyclic branch of Decode.
        /// </summary>
        private static readonly byte[] mpbbS = {
            20, 83, 15, 86, 179, 200, 122, 156, 235, 101, 72, 23, 22, 21, 159, 2, 204, 84, 124, 131, 0, 13, 12, 11, 162, 98, 168, 118, 219, 217, 237, 199,
            197, 164, 220, 172, 133, 116, 214, 208, 167, 155, 174, 154, 150, 113, 102, 195, 99, 153, 184, 221, 115, 146, 142, 132, 125, 165, 94, 209, 93, 147, 177, 87,
            81, 80, 128, 137, 82, 148, 79, 78, 10, 107, 188, 141, 127, 110, 71, 70, 65, 64, 68, 1, 17, 203, 3, 63, 247, 244, 225, 169, 143, 60, 58, 249,
            251, 240, 25, 48, 130, 9, 46, 201, 157, 160, 134, 73, 238, 111, 77, 109, 196, 45, 129, 52, 37, 135, 27, 136, 170, 252, 6, 161, 18, 56, 253, 76,
            66, 114, 100, 19, 55, 36, 106, 117, 119, 67, 255, 230, 180, 75, 54, 92, 228, 216, 53, 61, 69, 185, 44, 236, 183, 49, 43, 41, 7, 104, 163, 14,
            105, 123, 24, 158, 33, 57, 190, 40, 26, 91, 120, 245, 35, 202, 42, 176, 175, 62, 254, 4, 140, 231, 229, 152, 50, 149, 211, 246, 74, 232, 166, 234,
            233, 243, 213, 47, 112, 32, 242, 31, 5, 103, 173, 85, 16, 206, 205, 227, 39, 59, 218, 186, 215, 194, 38, 212, 145, 29, 210, 28, 34, 51, 248, 250,
            241, 90, 239, 207, 144, 182, 139, 181, 189, 192, 191, 8, 151, 30, 108, 226, 97, 224, 198, 193, 89, 171, 187, 88, 222, 95, 223, 96, 121, 126, 178, 138 };
        /// <summary>
        /// Filled by the static constructor so that mpbbI[mpbbR[i]] == i for each i from 0 to 255.
        /// </summary>
        private static readonly byte[] mpbbI = new byte[256];

        static PSTRepairReader()
        {
            for (int counter = 0; counter < 256; counter++)
                mpbbI[mpbbR[counter]] = (byte)counter;
        }

        public PSTRepairReader()
        {
        }

        #region File

        /// <summary>
        /// Reads the header and both B-trees. Returns false, leaving the file closed, when the file
        /// is not a PST or its trees can't be read.
        /// </summary>
        public bool ReadFile(string path)
        {
            // Kept before opening, so OpenFile can reopen the same path later.
            FilePath = path;
            try
            {
                stream = File.OpenRead(path);
                // 564 bytes covers every header field read below in either layout.
                byte[] header = ReadBytes(0, 564);
                // Any failure, including a file too short for the header, ends in the catch and
                // returns false.
                if (Encoding.ASCII.GetString(header, 0, 4) != "!BDN")
                    throw new InvalidDataException();
                int version = BitConverter.ToUInt16(header, 10);
                long nodeTree, blockTree;
                // The two layouts keep both B-tree roots and the encoding byte at different header
                // offsets.
                if (version == 14 || version == 15)
                {
                    fileType = PSTRepairType.ThirtyTwo;
                    nodeTree = BitConverter.ToUInt32(header, 188);
                    blockTree = BitConverter.ToUInt32(header, 196);
                    CryptMethod = header[461];
                    _32Bit_DescriptorItems = new SortedDictionary<int, SortedDictionary<int, _32Bit_DescriptorItem>>();
                }
                else if (version == 23)
                {
                    fileType = PSTRepairType.SixtyFour;
                    nodeTree = BitConverter.ToInt64(header, 224);
                    blockTree = BitConverter.ToInt64(header, 240);
                    CryptMethod = header[513];
                    _64Bit_DescriptorItems = new SortedDictionary<long, SortedDictionary<long, _64Bit_DescriptorItem>>();
                }
                else
                    throw new InvalidDataException();
                // Set only once the version is accepted, so a rejected file leaves PstType as it
                // was.
                PstType = fileType;
                PstTableBlocks = new SortedDictionary<long, PSTRepairTableBlocks>();
                PstOtherBlocks = new SortedDictionary<long, PSTRepairOtherBlocks>();
                PstArrayBlocks = new SortedDictionary<long, PSTRepairArrayBlocks>();
                // Fills the three block maps first, then the descriptor groups.
                ReadBTree(blockTree, AddBlock);
                ReadBTree(nodeTree, AddDescriptor);
                return true;
            }
            catch
            {
                // The descriptor maps are set to null so a failed file shows none; the block maps
                // keep whatever was read before the failure.
                CloseFile();
                _32Bit_DescriptorItems = null;
                _64Bit_DescriptorItems = null;
                return false;
            }
        }

        /// <summary>
        /// Opens the file again after CloseFile and makes its type the current one.
        /// </summary>
        public void OpenFile()
        {
            // Leaves an already open stream alone, but still resets the static PstType to this
            // file's type.
            if (stream == null)
                stream = File.OpenRead(FilePath);
            PstType = fileType;
        }

        public void CloseFile()
        {
            if (stream != null)
                stream.Dispose();
            stream = null;
        }

        private byte[] ReadBytes(long offset, int count)
        {
            // Loops because FileStream.Read may return fewer bytes than asked; a zero read before
            // count is reached throws EndOfStreamException instead of returning a short array.
            byte[] bytes = new byte[count];
            stream.Position = offset;
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(bytes, read, count - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return bytes;
        }

        #endregion

        #region B-trees

        /// <summary>
        /// Walks the B-tree whose root page is at offset and hands each leaf entry on.
        /// </summary>
        private void ReadBTree(long offset, Action<byte[]> leaf)
        {
            // Every B-tree page is read as 512 bytes, and the node class parses the entry count,
            // entry size and level from it.
            byte[] page = ReadBytes(offset, 512);
            byte[] items;
            int count, size, level;
            if (fileType == PSTRepairType.ThirtyTwo)
            {
                _32Bit_IndexNode node = new _32Bit_IndexNode(page, true);
                items = node.nodeItemsData; count = node.numberOfItems; size = node.itemSize; level = node.nodeLevel;
            }
            else
            {
                _64Bit_IndexNode node = new _64Bit_IndexNode(page, true);
                items = node.nodeItemsData; count = node.numberOfItems; size = node.itemSize; level = node.nodeLevel;
            }
            for (int counter = 0; counter < count; counter++)
            {
                byte[] entry = new byte[size];
                Array.Copy(items, counter * size, entry, 0, size);
                // Level 0 pages hold leaf entries for the callback; higher pages hold branch
                // entries whose file offset names a child page, walked recursively in entry order.
                // The 32-bit offset goes through uint, so 0x80000000 becomes 2147483648 rather
                // than a negative position.
                if (level == 0)
                    leaf(entry);
                else if (fileType == PSTRepairType.ThirtyTwo)
                    ReadBTree((uint)new _32Bit_BranchNodeItem(entry).fileOffset, leaf);
                else
                    ReadBTree(new _64Bit_BranchNodeItem(entry).fileOffset, leaf);
            }
        }

        /// <summary>
        /// Sorts a block: an internal block of type 1 is an XBLOCK (array block), an external block
        /// that starts a heap (signature 0xEC) is a table block, any other is an other block.
        /// </summary>
        private void AddBlock(byte[] entry)
        {
            long bid, offset;
            int size;
            if (fileType == PSTRepairType.ThirtyTwo)
            {
                _32Bit_OffsetItem item = new _32Bit_OffsetItem(entry);
                // The uint and ushort casts widen 32-bit fields without sign extension, so an id
                // or offset with its top bit set stays positive.
                bid = (uint)item.identifier; offset = (uint)item.dataOffset; size = (ushort)item.size;
            }
            else
            {
                _64Bit_OffsetItem item = new _64Bit_OffsetItem(entry);
                bid = item.identifier; offset = item.dataOffset; size = (ushort)item.size;
            }
            // Bit 0 is cleared so that an id with that bit set finds the same entry;
            // ReadNodeBlocks and the lost-item finder clear it too.
            bid &= ~1L;
            // At most 8 bytes are needed: an XBLOCK's type, count and bytes 4–7, or the heap
            // signature at byte 2.
            byte[] start = ReadBytes(offset, Math.Min(size, 8));
            // Bit 1 set marks an internal block, which is not decoded, so its first byte is
            // compared as read.
            if ((bid & 2) != 0)
            {
                if (start[0] == 1)
                {
                    int idSize = fileType == PSTRepairType.ThirtyTwo ? 4 : 8;
                    // The entry count is at bytes 2–3, and the ids follow the 8-byte header at 4
                    // or 8 bytes each; a 64-bit XBLOCK with count 3 reads 24 bytes from offset +
                    // 8.
                    int count = BitConverter.ToUInt16(start, 2);
                    byte[] ids = ReadBytes(offset + 8, count * idSize);
                    List<ulong> items = new List<ulong>();
                    for (int counter = 0; counter < count; counter++)
                        items.Add(idSize == 4 ? BitConverter.ToUInt32(ids, counter * 4) : BitConverter.ToUInt64(ids, counter * 8));
                    PstArrayBlocks[bid] = new PSTRepairArrayBlocks(BitConverter.ToInt32(start, 4), items);
                }
                else
                    PstOtherBlocks[bid] = new PSTRepairOtherBlocks(offset, size);
            }
            else if (size >= 4 && Decode(start, bid, CryptMethod)[2] == 0xEC)
                PstTableBlocks[bid] = new PSTRepairTableBlocks(offset, size, CryptMethod);
            else
                PstOtherBlocks[bid] = new PSTRepairOtherBlocks(offset, size);
        }

        /// <summary>
        /// A later entry with the same NID in the same parent group replaces the earlier one.
        /// </summary>
        private void AddDescriptor(byte[] entry)
        {
            if (fileType == PSTRepairType.ThirtyTwo)
            {
                _32Bit_DescriptorItem item = new _32Bit_DescriptorItem(entry);
                SortedDictionary<int, _32Bit_DescriptorItem> group;
                if (!_32Bit_DescriptorItems.TryGetValue(item.parentIndexIdentifier, out group))
                    _32Bit_DescriptorItems[item.parentIndexIdentifier] = group = new SortedDictionary<int, _32Bit_DescriptorItem>();
                group[item.identifier] = item;
            }
            else
            {
                _64Bit_DescriptorItem item = new _64Bit_DescriptorItem(entry);
                SortedDictionary<long, _64Bit_DescriptorItem> group;
                if (!_64Bit_DescriptorItems.TryGetValue(item.parentIndexIdentifier, out group))
                    _64Bit_DescriptorItems[item.parentIndexIdentifier] = group = new SortedDictionary<long, _64Bit_DescriptorItem>();
                group[item.identifier] = item;
            }
        }

        /// <summary>
        /// The descriptors of one group (those with that parent), in the 64-bit form whatever the
        /// file's type.
        /// </summary>
        public List<_64Bit_DescriptorItem> GetDescriptorGroup(long parent)
        {
            List<_64Bit_DescriptorItem> items = new List<_64Bit_DescriptorItem>();
            // A parent with no group gives an empty list, not null; 32-bit entries are widened so
            // callers handle one form.
            if (fileType == PSTRepairType.ThirtyTwo)
            {
                SortedDictionary<int, _32Bit_DescriptorItem> group;
                if (_32Bit_DescriptorItems.TryGetValue((int)parent, out group))
                    foreach (_32Bit_DescriptorItem item in group.Values)
                        items.Add(Widen(item));
            }
            else
            {
                SortedDictionary<long, _64Bit_DescriptorItem> group;
                if (_64Bit_DescriptorItems.TryGetValue(parent, out group))
                    items.AddRange(group.Values);
            }
            return items;
        }

        /// <summary>
        /// Finds the descriptor of a node in any group.
        /// </summary>
        public bool GetDescriptor(long identifier, out _64Bit_DescriptorItem descriptor)
        {
            // Searches the parent groups in key order and returns the first match; when nothing
            // matches, descriptor stays default and the result is false.
            descriptor = new _64Bit_DescriptorItem();
            if (fileType == PSTRepairType.ThirtyTwo)
            {
                foreach (SortedDictionary<int, _32Bit_DescriptorItem> group in _32Bit_DescriptorItems.Values)
                {
                    _32Bit_DescriptorItem item;
                    if (group.TryGetValue((int)identifier, out item))
                    {
                        descriptor = Widen(item);
                        return true;
                    }
                }
                return false;
            }
            foreach (SortedDictionary<long, _64Bit_DescriptorItem> group in _64Bit_DescriptorItems.Values)
                if (group.TryGetValue(identifier, out descriptor))
                    return true;
            return false;
        }

        /// <summary>
        /// Casting through uint widens 32-bit block ids without sign extension; identifier and
        /// parent are copied as they are.
        /// </summary>
        public static _64Bit_DescriptorItem Widen(_32Bit_DescriptorItem item)
        {
            _64Bit_DescriptorItem wide = new _64Bit_DescriptorItem();
            wide.identifier = item.identifier;
            wide.offsetItemIdentifier = (uint)item.offsetItemIdentifier;
            wide.localDescriptorsOffsetIndex = (uint)item.localDescriptorsOffsetIndex;
            wide.parentIndexIdentifier = item.parentIndexIdentifier;
            return wide;
        }

        #endregion

        #region Blocks

        /// <summary>
        /// [MS-PST] 5.1 and 5.2: undoes the permutative or cyclic encoding of an external block.
        /// </summary>
        public static byte[] Decode(byte[] data, long bid, byte cryptMethod)
        {
            // Works on a copy, so the caller's array is unchanged; with a cryptMethod other than 1
            // or 2 the copy comes back untouched.
            byte[] plain = (byte[])data.Clone();
            if (cryptMethod == 1)
            {
                // Permutative: each byte is replaced through the inverse table.
                for (int counter = 0; counter < plain.Length; counter++)
                    plain[counter] = mpbbI[plain[counter]];
            }
            else if (cryptMethod == 2)
            {
                // Cyclic: the key is the low 32 bits of the block id, folded to 16 bits by XOR of
                // its halves, and w grows by one per byte. For example, bid 0x00010004 gives w =
                // 0x0005 for the first byte and 0x0006 for the second.
                uint key = (uint)bid;
                ushort w = (ushort)(key ^ (key >> 16));
                for (int counter = 0; counter < plain.Length; counter++, w++)
                {
                    byte b = plain[counter];
                    b = (byte)(b + (byte)w);
                    b = mpbbR[b];
                    b = (byte)(b + (byte)(w >> 8));
                    b = mpbbS[b];
                    b = (byte)(b - (byte)(w >> 8));
                    b = mpbbI[b];
                    plain[counter] = (byte)(b - (byte)w);
                }
            }
            return plain;
        }

        /// <summary>
        /// The data blocks of a node in order, decoded; an XBLOCK or XXBLOCK gives the blocks it
        /// lists. An unknown block gives none.
        /// </summary>
        public List<byte[]> ReadNodeBlocks(long bid)
        {
            List<byte[]> blocks = new List<byte[]>();
            // Cleared to match the keys AddBlock stored.
            bid &= ~1L;
            PSTRepairTableBlocks table;
            PSTRepairOtherBlocks other;
            PSTRepairArrayBlocks array;
            // Table blocks carry their own encoding byte; other external blocks use the file's,
            // and internal ones are returned as stored.
            if (PstTableBlocks.TryGetValue(bid, out table))
                blocks.Add(Decode(ReadBytes(table.startOffset, table.dataSize), bid, table.encType));
            else if (PstOtherBlocks.TryGetValue(bid, out other))
            {
                byte[] data = ReadBytes(other.startOffset, other.dataSize);
                blocks.Add((bid & 2) != 0 ? data : Decode(data, bid, CryptMethod));
            }
            else if (PstArrayBlocks.TryGetValue(bid, out array))
                foreach (ulong item in array.arrayItems)
                    blocks.AddRange(ReadNodeBlocks((long)item));
            return blocks;
        }

        /// <summary>
        /// A node's data in one piece.
        /// </summary>
        public byte[] ReadNodeData(long bid)
        {
            // Concatenates the blocks in order; an unknown id gives an empty array.
            MemoryStream data = new MemoryStream();
            foreach (byte[] block in ReadNodeBlocks(bid))
                data.Write(block, 0, block.Length);
            return data.ToArray();
        }

        /// <summary>
        /// The subnodes of a node: NID to a descriptor holding the subnode's data and subnode ids.
        /// </summary>
        public SortedDictionary<long, _64Bit_DescriptorItem> ReadSubnodes(long bid)
        {
            SortedDictionary<long, _64Bit_DescriptorItem> subnodes = new SortedDictionary<long, _64Bit_DescriptorItem>();
            // Block id 0 is taken as no subnodes and gives an empty map without reading.
            if (bid != 0)
                ReadSubnodes(bid, subnodes);
            return subnodes;
        }

        private void ReadSubnodes(long bid, SortedDictionary<long, _64Bit_DescriptorItem> subnodes)
        {
            foreach (byte[] block in ReadNodeBlocks(bid))
            {
                // Each block is read as a subnode tree page: a level, an entry count, then entries
                // of three ids (leaf) or two (branch), each 4 or 8 bytes wide. A 64-bit leaf entry
                // is therefore 8 × 3 = 24 bytes, starting at byte 8.
                bool narrow = fileType == PSTRepairType.ThirtyTwo;
                int level = narrow ? new _32Bit_LocalDescriptors_Header(block).nodeLevel : new _64Bit_LocalDescriptors_Header(block).nodeLevel;
                int count = narrow ? BitConverter.ToUInt16(block, 2) : (ushort)new _64Bit_LocalDescriptors_Header(block).itemsAmount;
                int start = narrow ? 4 : 8;
                int size = (narrow ? 4 : 8) * (level == 0 ? 3 : 2);
                for (int counter = 0; counter < count; counter++)
                {
                    byte[] entry = new byte[size];
                    Array.Copy(block, start + counter * size, entry, 0, size);
                    // Branch entries name another subnode block and are walked recursively, so the
                    // result is flat across all levels; a repeated NID keeps the last entry read.
                    if (level > 0)
                        ReadSubnodes(narrow ? (uint)new _32Bit_LocalDescriptor_BranchNode(entry).subItemIdentifier : new _64Bit_LocalDescriptor_BranchNode(entry).subItemIdentifier, subnodes);
                    else
                    {
                        _64Bit_DescriptorItem subnode = new _64Bit_DescriptorItem();
                        // The NID is taken from the entry's first 4 bytes in both layouts.
                        subnode.identifier = BitConverter.ToInt32(entry, 0);
                        if (narrow)
                        {
                            _32Bit_LocalDescriptorItem item = new _32Bit_LocalDescriptorItem(entry);
                            subnode.offsetItemIdentifier = (uint)item.offsetItemIdentifier;
                            subnode.localDescriptorsOffsetIndex = (uint)item.subItemIdentifier;
                        }
                        else
                        {
                            _64Bit_LocalDescriptorItem item = new _64Bit_LocalDescriptorItem(entry);
                            subnode.offsetItemIdentifier = item.offsetItemIdentifier;
                            subnode.localDescriptorsOffsetIndex = item.subItemIdentifier;
                        }
                        subnodes[subnode.identifier] = subnode;
                    }
                }
            }
        }

        #endregion

        #region Heaps, property and table contexts

        /// <summary>
        /// An item of a heap-on-node, by its HID (block index, item index).
        /// </summary>
        private static byte[] GetHeapItem(List<byte[]> blocks, uint hid)
        {
            // The HID's high 16 bits choose the block and bits 5–15 give the 1-based item index;
            // hid 0x00010040 gives block 1, index 2.
            byte[] block = blocks[(int)(hid >> 16)];
            int index = (int)((hid >> 5) & 0x7FF);
            // The first two bytes give the page map's offset. Its allocation offsets start 4 bytes
            // into the map, and item i runs from offset i-1 to offset i. For example, index 2 with
            // the map at 0x100 reads its start from 0x106 and its end from 0x108.
            int map = BitConverter.ToUInt16(block, 0);
            int start = BitConverter.ToUInt16(block, map + 4 + (index - 1) * 2);
            int end = BitConverter.ToUInt16(block, map + 4 + index * 2);
            byte[] item = new byte[end - start];
            Array.Copy(block, start, item, 0, item.Length);
            return item;
        }

        /// <summary>
        /// The data an HNID names: a heap item, or a subnode's data when its type bits are set.
        /// </summary>
        private byte[] GetHnidData(List<byte[]> blocks, uint hnid, SortedDictionary<long, _64Bit_DescriptorItem> subnodes)
        {
            // HNID 0 names nothing and gives empty data.
            if (hnid == 0)
                return new byte[0];
            // Low 5 bits all zero mark a heap ID; any other value is looked up as a subnode NID in
            // the caller's map, and a missing subnode gives empty data.
            if ((hnid & 0x1F) == 0)
                return GetHeapItem(blocks, hnid);
            _64Bit_DescriptorItem subnode;
            return subnodes.TryGetValue(hnid, out subnode) ? ReadNodeData(subnode.offsetItemIdentifier) : new byte[0];
        }

        /// <summary>
        /// The records of the BTH whose header is the heap item hid: key and data bytes in one array
        /// each.
        /// </summary>
        private static List<byte[]> ReadBTH(List<byte[]> blocks, uint hid, out _B5_TableHeader header)
        {
            // The header item gives the root record item and its level; a root reference of 0
            // gives no records.
            header = new _B5_TableHeader(GetHeapItem(blocks, hid));
            List<byte[]> records = new List<byte[]>();
            if (header.tableEntriesReference != 0)
                ReadBTHLevel(blocks, (uint)header.tableEntriesReference, header.tableEntriesLevel, header, records);
            return records;
        }

        private static void ReadBTHLevel(List<byte[]> blocks, uint hid, int level, _B5_TableHeader header, List<byte[]> records)
        {
            byte[] item = GetHeapItem(blocks, hid);
            // Leaf records hold key plus value; index records hold key plus the child's 4-byte
            // HID. With 2-byte keys and 6-byte values, a leaf record is 8 bytes and an index
            // record 6.
            int size = header.tableEntryIdentifierSize + (level == 0 ? header.tableEntryValueSize : 4);
            // Trailing bytes too short for a whole record are ignored.
            for (int offset = 0; offset + size <= item.Length; offset += size)
            {
                byte[] record = new byte[size];
                Array.Copy(item, offset, record, 0, size);
                if (level == 0)
                    records.Add(record);
                else
                    ReadBTHLevel(blocks, BitConverter.ToUInt32(record, header.tableEntryIdentifierSize), level - 1, header, records);
            }
        }

        /// <summary>
        /// The heap's client signature: 0xBC for a property context, 0x7C for a table context, 0
        /// when the data is no heap.
        /// </summary>
        public static byte GetHeapClient(List<byte[]> blocks)
        {
            // Byte 2 of the first block is the heap signature and byte 3 the client signature; no
            // blocks, or a first block under 8 bytes, gives 0.
            return blocks.Count > 0 && blocks[0].Length >= 8 && blocks[0][2] == 0xEC ? blocks[0][3] : (byte)0;
        }

        /// <summary>
        /// The properties of a property context, keyed by tag (id &lt;&lt; 16 | type), each value's
        /// bytes as stored.
        /// </summary>
        public Dictionary<int, byte[]> ReadProperties(long dataBid, long subnodeBid)
        {
            return ReadProperties(ReadNodeBlocks(dataBid), subnodeBid);
        }

        public Dictionary<int, byte[]> ReadProperties(List<byte[]> blocks, long subnodeBid)
        {
            Dictionary<int, byte[]> properties = new Dictionary<int, byte[]>();
            // Data that isn't a property context heap yields an empty map.
            if (GetHeapClient(blocks) != 0xBC)
                return properties;
            // Left null until the first value that names a subnode appears, so items without such
            // values never read their subnode tree.
            SortedDictionary<long, _64Bit_DescriptorItem> subnodes = null;
            _B5_TableHeader header;
            // Bytes 4–7 of the first block are read as the HID of the BTH header.
            foreach (byte[] record in ReadBTH(blocks, BitConverter.ToUInt32(blocks[0], 4), out header))
            {
                // Each record is a 2-byte id, a 2-byte type and a 4-byte value. Types of up to 4
                // bytes are copied from the value itself; every other type, the 8- and 16-byte
                // fixed ones included, is fetched through the value as an HNID.
                int id = BitConverter.ToUInt16(record, 0);
                int type = BitConverter.ToUInt16(record, 2);
                uint value = BitConverter.ToUInt32(record, 4);
                int size = FixedSize(type);
                byte[] data;
                if (size > 0 && size <= 4)
                {
                    data = new byte[size];
                    Array.Copy(record, 4, data, 0, size);
                }
                else
                {
                    if (subnodes == null && (value & 0x1F) != 0)
                        subnodes = ReadSubnodes(subnodeBid);
                    data = GetHnidData(blocks, value, subnodes);
                }
                // Keyed by the full tag, so id 0x001A with type 0x001F becomes 0x001A001F; a
                // repeated tag overwrites.
                properties[id << 16 | type] = data;
            }
            return properties;
        }

        /// <summary>
        /// The rows of a table context, each as a property map like ReadProperties gives.
        /// </summary>
        public List<Dictionary<int, byte[]>> ReadTable(long dataBid, long subnodeBid)
        {
            List<Dictionary<int, byte[]>> rows = new List<Dictionary<int, byte[]>>();
            List<byte[]> blocks = ReadNodeBlocks(dataBid);
            if (GetHeapClient(blocks) != 0x7C)
                return rows;
            // Read up front because both the row matrix and variable-length cells may be stored in
            // subnodes.
            SortedDictionary<long, _64Bit_DescriptorItem> subnodes = ReadSubnodes(subnodeBid);
            // The table info item: byte 1 holds the column count, bytes 6–7 the bitmap's offset
            // within a row, bytes 8–9 the row size and bytes 14–17 the row matrix HNID. Column
            // descriptors follow from byte 22, 8 bytes each.
            byte[] info = GetHeapItem(blocks, BitConverter.ToUInt32(blocks[0], 4));
            int columns = info[1];
            int rowSize = BitConverter.ToUInt16(info, 8);
            int bitmapStart = BitConverter.ToUInt16(info, 6);
            uint rowsHnid = BitConverter.ToUInt32(info, 14);
            // No row size or no row matrix means no rows.
            if (rowSize == 0 || rowsHnid == 0)
                return rows;
            List<byte[]> rowBlocks = new List<byte[]>();
            _64Bit_DescriptorItem rowsNode;
            // The row matrix is either one heap item or a subnode whose blocks are read in order;
            // a subnode missing from the map gives no rows.
            if ((rowsHnid & 0x1F) == 0)
                rowBlocks.Add(GetHeapItem(blocks, rowsHnid));
            else if (subnodes.TryGetValue(rowsHnid, out rowsNode))
                rowBlocks.AddRange(ReadNodeBlocks(rowsNode.offsetItemIdentifier));
            foreach (byte[] rowBlock in rowBlocks)
            {
                // Rows are cut from each block separately, so no row spans two blocks and a tail
                // shorter than a row is skipped.
                for (int start = 0; start + rowSize <= rowBlock.Length; start += rowSize)
                {
                    Dictionary<int, byte[]> row = new Dictionary<int, byte[]>();
                    for (int column = 0; column < columns; column++)
                    {
                        // Each column descriptor holds the tag (4 bytes), the cell's offset in the
                        // row (2), its size (1) and its bitmap bit (1).
                        int descriptor = 22 + column * 8;
                        int tag = BitConverter.ToInt32(info, descriptor);
                        int offset = BitConverter.ToUInt16(info, descriptor + 4);
                        int size = info[descriptor + 6];
                        int bit = info[descriptor + 7];
                        // Bits count from the high bit of each bitmap byte, and a cleared bit
                        // leaves the column out of the row; bit 10 tests byte 1 with mask 0x80 >>
                        // 2 = 0x20.
                        if ((rowBlock[start + bitmapStart + bit / 8] & (0x80 >> (bit % 8))) == 0)
                            continue;
                        byte[] data = new byte[size];
                        Array.Copy(rowBlock, start + offset, data, 0, size);
                        // Variable-length cells hold an HNID and are replaced by the data it
                        // names; fixed cells keep the bytes copied from the row.
                        if (FixedSize(tag & 0xFFFF) == 0)
                            data = GetHnidData(blocks, BitConverter.ToUInt32(data, 0), subnodes);
                        row[tag] = data;
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// The size of a fixed-length property type; 0 for variable-length and multi-valued types.
        /// </summary>
        public static int FixedSize(int type)
        {
            // Any type not listed, strings, binaries and multi-valued ones included, counts as
            // variable-length and is read through an HNID.
            switch (type)
            {
                case 0x0002: return 2;
                case 0x0003:
                case 0x0004:
                case 0x000A: return 4;
                case 0x000B: return 1;
                case 0x0005:
                case 0x0006:
                case 0x0007:
                case 0x0014:
                case 0x0040: return 8;
                case 0x0048: return 16;
                default: return 0;
            }
        }

        /// <summary>
        /// A string property by its id, Unicode or 8-bit; null when it is missing.
        /// </summary>
        public static string GetString(Dictionary<int, byte[]> properties, int id)
        {
            byte[] data;
            // The Unicode form wins when both exist and has trailing NULs trimmed; the 8-bit form
            // is returned as converted.
            if (properties.TryGetValue(id << 16 | PT_UNICODE, out data))
                return (PSTRepairTableItemName.GetTableItemName(data, PT_UNICODE) ?? "").TrimEnd('\0');
            if (properties.TryGetValue(id << 16 | PT_STRING8, out data))
                return PSTRepairTableItemName.GetTableItemName(data, PT_STRING8) ?? "";
            return null;
        }

        /// <summary>
        /// The id a named property (property set and numeric id) has in this file, from the
        /// name-to-id map; 0 when the file names no such property.
        /// </summary>
        public int GetNamedPropertyId(Guid propertySet, int lid)
        {
            // Built once per reader from the name-to-id map node; later calls only look up the
            // cache.
            if (namedProperties == null)
            {
                namedProperties = new Dictionary<string, int>();
                Dictionary<int, byte[]> map = ReadNodeProperties(NID_NAME_TO_ID_MAP);
                byte[] guids, entries;
                // Property 0x0002 is read as the GUID stream and 0x0003 as the entry stream; if
                // either is missing the cache stays empty and every lookup gives 0.
                if (map.TryGetValue(0x0002 << 16 | PT_BINARY, out guids) && map.TryGetValue(0x0003 << 16 | PT_BINARY, out entries))
                {
                    // Each entry is 8 bytes: a 4-byte numeric id, a 2-byte GUID field and a 2-byte
                    // index that is added to 0x8000. Entries with the field's low bit set, or with
                    // its upper bits under 3, are skipped. For example, field 0x0008 points at the
                    // second GUID, at byte 16, and index 0x0005 gives id 0x8005.
                    for (int offset = 0; offset + 8 <= entries.Length; offset += 8)
                    {
                        int guidIndex = BitConverter.ToUInt16(entries, offset + 4);
                        if ((guidIndex & 1) != 0 || (guidIndex >> 1) < 3)
                            continue;
                        Guid guid = new Guid(new ArraySegment<byte>(guids, ((guidIndex >> 1) - 3) * 16, 16).ToArray());
                        namedProperties[guid + ":" + BitConverter.ToInt32(entries, offset)] = 0x8000 + BitConverter.ToUInt16(entries, offset + 6);
                    }
                }
            }
            int id;
            // The key joins the Guid's default string form and the decimal lid, the same way the
            // cache keys were built.
            return namedProperties.TryGetValue(propertySet + ":" + lid, out id) ? id : 0;
        }

        /// <summary>
        /// The node's properties, found by its NID.
        /// </summary>
        public Dictionary<int, byte[]> ReadNodeProperties(long identifier)
        {
            _64Bit_DescriptorItem descriptor;
            // A NID found in no group gives an empty map.
            if (!GetDescriptor(identifier, out descriptor))
                return new Dictionary<int, byte[]>();
            return ReadProperties(descriptor.offsetItemIdentifier, descriptor.localDescriptorsOffsetIndex);
        }

        #endregion
    }
}
