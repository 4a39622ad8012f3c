/*
 * Fixed-layout structs that each decode one record from a byte array, reading every field at a
 * fixed offset with BitConverter in the host byte order (little-endian on the usual platforms).
 * Most records come in a 32-bit and a 64-bit form. The 64-bit form widens identifiers and offsets
 * to 8 bytes and shifts later offsets to match. No constructor checks the array length: a short
 * array makes BitConverter or an indexer throw, and bytes past the last field read are ignored.
 * Only the two index-node structs allocate byte arrays of their own; the rest hold plain values.
 */
using System;

namespace PSTRepairWizard
{
    /// <summary>
    /// Three 4-byte integers at offsets 0, 4 and 8, so the array needs at least 12 bytes.
    /// </summary>
    public struct _32Bit_BranchNodeItem
    {
        public _32Bit_BranchNodeItem(byte[] array)
        {
            indexIdentifier = BitConverter.ToInt32(array, 0);
            backPointer = BitConverter.ToInt32(array, sizeof(int));
            fileOffset = BitConverter.ToInt32(array, sizeof(int) + sizeof(int));
        }

        public int indexIdentifier;
        public int backPointer;
        public int fileOffset; 
    }

    /// <summary>
    /// Four 4-byte integers at offsets 0, 4, 8 and 12, so 16 bytes are needed.
    /// </summary>
    public struct _32Bit_DescriptorItem
    {
        public _32Bit_DescriptorItem(byte[] array)
        {
            identifier = BitConverter.ToInt32(array, 0);
            offsetItemIdentifier = BitConverter.ToInt32(array, sizeof(int));
            localDescriptorsOffsetIndex = BitConverter.ToInt32(array, sizeof(int) + sizeof(int));
            parentIndexIdentifier = BitConverter.ToInt32(array, sizeof(int) + sizeof(int) + sizeof(int));
        }

        public int identifier;
        public int offsetItemIdentifier;
        public int localDescriptorsOffsetIndex;
        public int parentIndexIdentifier;
    }

    public struct _32Bit_IndexNode
    {
        /// <summary>
        /// Layout: 496 bytes of item data, then four single-byte counts at offsets 496 to 499, then
        /// a 2-byte type indicator at 500. The counts are read whatever flag is, so the array needs
        /// 500 bytes, or 502 when flag is true. With flag false, nodeItemsData and typeIndicator
        /// stay zero-filled.
        /// </summary>
        public _32Bit_IndexNode(byte[] array, bool flag)
        {
            nodeItemsData = new byte[496];
            typeIndicator = new byte[2];

            int dataIndex = 0;

            if (flag == true)
                Buffer.BlockCopy(array, 0, nodeItemsData, 0, nodeItemsData.Length);

            dataIndex += 496;
            numberOfItems = array[dataIndex++];
            maximumItems = array[dataIndex++];
            itemSize = array[dataIndex++];
            nodeLevel = array[dataIndex++];

            if (flag == true)
                Buffer.BlockCopy(array, dataIndex, typeIndicator, 0, typeIndicator.Length);
        }

        public byte[] nodeItemsData;
        public byte numberOfItems;
        public byte maximumItems;
        public byte itemSize;
        public byte nodeLevel;
        public byte[] typeIndicator;
    }

    public struct _32Bit_LocalDescriptorItem
    {
        /// <summary>
        /// The first 4 bytes are not read; the two fields come from offsets 4 and 8, so 12 bytes
        /// are needed.
        /// </summary>
        public _32Bit_LocalDescriptorItem(byte[] array)
        {
            offsetItemIdentifier = BitConverter.ToInt32(array, sizeof(int));
            subItemIdentifier = BitConverter.ToInt32(array, sizeof(int) + sizeof(int));
        }

        public int offsetItemIdentifier;
        public int subItemIdentifier;
    }

    public struct _32Bit_LocalDescriptors_Header
    {
        /// <summary>
        /// Three single bytes at offsets 0, 1 and 2, so itemsAmount here tops out at 255.
        /// </summary>
        public _32Bit_LocalDescriptors_Header(byte[] array)
        {
            signature = array[0];
            nodeLevel = array[1];
            itemsAmount = array[2];
        }

        public byte signature;
        public byte nodeLevel;
        public byte itemsAmount;
    }

    public struct _32Bit_LocalDescriptor_BranchNode
    {
        /// <summary>
        /// Two 4-byte integers at offsets 0 and 4.
        /// </summary>
        public _32Bit_LocalDescriptor_BranchNode(byte[] array)
        {
            descriptorIdentifier = BitConverter.ToInt32(array, 0);
            subItemIdentifier = BitConverter.ToInt32(array, sizeof(int));
        }

        public int descriptorIdentifier;
        public int subItemIdentifier;
    }

    public struct _32Bit_OffsetItem
    {
        /// <summary>
        /// Both identifiers are read as 4-byte integers and sign-extended into the long fields,
        /// then a 2-byte size at offset 8; needs 10 bytes.
        /// </summary>
        public _32Bit_OffsetItem(byte[] array)
        {
            identifier = BitConverter.ToInt32(array, 0);
            dataOffset = BitConverter.ToInt32(array, sizeof(int));
            size = BitConverter.ToInt16(array, sizeof(int) + sizeof(int));
        }

        public long identifier;
        public long dataOffset;
        public short size;
    }

    public struct _64Bit_BranchNodeItem
    {
        /// <summary>
        /// Same field order as the 32-bit form with 8-byte values at 0, 8 and 16; needs 24 bytes.
        /// </summary>
        public _64Bit_BranchNodeItem(byte[] array)
        {
            indexIdentifier = BitConverter.ToInt64(array, 0);
            backPointer = BitConverter.ToInt64(array, sizeof(long));
            fileOffset = BitConverter.ToInt64(array, sizeof(long) + sizeof(long));
        }

        public long indexIdentifier;
        public long backPointer;
        public long fileOffset;
    }

    public struct _64Bit_DescriptorItem
    {
        /// <summary>
        /// Mixed widths: identifier is the 4 bytes at offset 0, the two long fields sit at 8 and
        /// 16, and parentIndexIdentifier is the 4 bytes at 24. Bytes 4 to 7 are not read, and 28
        /// bytes are needed.
        /// </summary>
        public _64Bit_DescriptorItem(byte[] array)
        {
            identifier = BitConverter.ToInt32(array, 0);
            offsetItemIdentifier = BitConverter.ToInt64(array, sizeof(long));
            localDescriptorsOffsetIndex = BitConverter.ToInt64(array, sizeof(long) + sizeof(long));
            parentIndexIdentifier = BitConverter.ToInt32(array, sizeof(long) + sizeof(long) + sizeof(long));
        }

        public int identifier;
        public long offsetItemIdentifier;
        public long localDescriptorsOffsetIndex;
        public int parentIndexIdentifier;
    }

    public struct _64Bit_IndexNode
    {
        /// <summary>
        /// Like the 32-bit node but with 488 bytes of item data and counts at 488 to 491, then 4
        /// skipped bytes before the type indicator at 496; needs 492 bytes, or 498 with flag true.
        /// </summary>
        public _64Bit_IndexNode(byte[] array, bool flag)
        {
            nodeItemsData = new byte[488];
            typeIndicator = new byte[2];
            int dataIndex = 0;

            if (flag == true)
                Buffer.BlockCopy(array, dataIndex, nodeItemsData, 0, nodeItemsData.Length);

            dataIndex += 488;
            numberOfItems = array[dataIndex++];
            maximumItems = array[dataIndex++];
            itemSize = array[dataIndex++];
            nodeLevel = array[dataIndex++];
            // Steps over 4 bytes that no field keeps.
            dataIndex += sizeof(int);

            if (flag == true)
                Buffer.BlockCopy(array, dataIndex, typeIndicator, 0, typeIndicator.Length);
        }

        public byte[] nodeItemsData;
        public byte numberOfItems;
        public byte maximumItems;
        public byte itemSize;
        public byte nodeLevel;
        public byte[] typeIndicator;
    }

    public struct _64Bit_LocalDescriptorItem
    {
        /// <summary>
        /// Skips the first 8 bytes and reads 8-byte values at 8 and 16; needs 24 bytes.
        /// </summary>
        public _64Bit_LocalDescriptorItem(byte[] array)
        {
            offsetItemIdentifier = BitConverter.ToInt64(array, sizeof(long));
            subItemIdentifier = BitConverter.ToInt64(array, sizeof(long) + sizeof(long));
        }

        public long offsetItemIdentifier;
        public long subItemIdentifier;
    }

    public struct _64Bit_LocalDescriptors_Header
    {
        public _64Bit_LocalDescriptors_Header(byte[] array)
        {
            signature = array[0];
            nodeLevel = array[1];
            // Unlike the 32-bit header, itemsAmount is a 16-bit value from bytes 2 and 3.
            itemsAmount = BitConverter.ToInt16(array, 2);
            // padding is always zero; bytes 4 to 7 are not read.
            padding = 0;
        }

        public byte signature;
        public byte nodeLevel;
        public Int16 itemsAmount;
        int padding;
    }

    public struct _64Bit_LocalDescriptor_BranchNode
    {
        public _64Bit_LocalDescriptor_BranchNode(byte[] array)
        {
            // Two 8-byte values at offsets 0 and 8.
            descriptorIdentifier = BitConverter.ToInt64(array, 0);
            subItemIdentifier = BitConverter.ToInt64(array, sizeof(long));
        }

        public long descriptorIdentifier;
        public long subItemIdentifier;
    }

    public struct _64Bit_OffsetItem
    {
        public _64Bit_OffsetItem(byte[] array)
        {
            // 8-byte identifier and data offset at 0 and 8, then a 2-byte size at 16; needs 18
            // bytes.
            identifier = BitConverter.ToInt64(array, 0);
            dataOffset = BitConverter.ToInt64(array, sizeof(long));
            size = BitConverter.ToInt16(array, sizeof(long) + sizeof(long));
        }

        public long identifier;
        public long dataOffset;
        public short size;
    }

    public struct _B5_TableHeader
    {
        /// <summary>
        /// Four single bytes at offsets 0 to 3, then a 4-byte integer at offset 4; needs 8 bytes.
        /// </summary>
        public _B5_TableHeader(byte[] array)
        {
            tableHeaderType = array[0];
            tableEntryIdentifierSize = array[1];
            tableEntryValueSize = array[2];
            tableEntriesLevel = array[3];
            tableEntriesReference = BitConverter.ToInt32(array, sizeof(int));

        }

        public byte tableHeaderType;
        public byte tableEntryIdentifierSize;
        public byte tableEntryValueSize;
        public byte tableEntriesLevel;
        public int tableEntriesReference;
    }
}
