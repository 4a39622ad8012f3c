using System;
using System.Collections.Generic;

namespace PSTRepairWizard
{
    /// <summary>
    /// A heap-on-node block: where its data starts in the file, its size and how it is encoded.
    /// Its byte form is startOffset(8) dataSize(4) encType(1).
    /// </summary>
    public class PSTRepairTableBlocks
    {
        public long startOffset;
        public int dataSize;
        public byte encType;

        public PSTRepairTableBlocks(long startOffset, int dataSize, byte encType)
        {
            this.startOffset = startOffset;
            this.dataSize = dataSize;
            this.encType = encType;
        }

        public PSTRepairTableBlocks(byte[] array)
        {
            startOffset = BitConverter.ToInt64(array, 0);
            dataSize = BitConverter.ToInt32(array, sizeof(long));
            encType = array[sizeof(long) + sizeof(int)];
        }

        /// <summary>
        /// The key, then the block: 21 bytes.
        /// </summary>
        public byte[] ConvertToByteArray(long key)
        {
            byte[] array = new byte[21];
            Array.Copy(BitConverter.GetBytes(key), 0, array, 0, 8);
            Array.Copy(BitConverter.GetBytes(startOffset), 0, array, 8, 8);
            Array.Copy(BitConverter.GetBytes(dataSize), 0, array, 16, 4);
            array[20] = encType;
            return array;
        }
    }

    /// <summary>
    /// Any other block. Its byte form is startOffset(8) dataSize(4).
    /// </summary>
    public class PSTRepairOtherBlocks
    {
        public long startOffset;
        public int dataSize;

        public PSTRepairOtherBlocks(long startOffset, int dataSize)
        {
            this.startOffset = startOffset;
            this.dataSize = dataSize;
        }

        public PSTRepairOtherBlocks(byte[] array)
        {
            startOffset = BitConverter.ToInt64(array, 0);
            dataSize = BitConverter.ToInt32(array, sizeof(long));
        }

        /// <summary>
        /// The key, then the block: 20 bytes.
        /// </summary>
        public byte[] ConvertToByteArray(long key)
        {
            byte[] array = new byte[20];
            Array.Copy(BitConverter.GetBytes(key), 0, array, 0, 8);
            Array.Copy(BitConverter.GetBytes(startOffset), 0, array, 8, 8);
            Array.Copy(BitConverter.GetBytes(dataSize), 0, array, 16, 4);
            return array;
        }
    }

    /// <summary>
    /// An XBLOCK: the total size of the data and the ids of the blocks that hold it. Its byte
    /// form is lcbTotal(4) items(8 each).
    /// </summary>
    public class PSTRepairArrayBlocks
    {
        public int arraySize;
        public int lcbTotal;
        public List<ulong> arrayItems = new List<ulong>();

        public PSTRepairArrayBlocks(int lcbTotal, List<ulong> arrayItems)
        {
            this.lcbTotal = lcbTotal;
            this.arrayItems = arrayItems;
            arraySize = arrayItems.Count;
        }

        public PSTRepairArrayBlocks(byte[] array, int arraySize)
        {
            this.arraySize = arraySize;
            lcbTotal = BitConverter.ToInt32(array, 0);
            for (int counter = 0; counter < arraySize; counter++)
                arrayItems.Add(BitConverter.ToUInt64(array, sizeof(int) + counter * sizeof(ulong)));
        }

        /// <summary>
        /// The item count, the key, then the block: 16 bytes and 8 for each item.
        /// </summary>
        public byte[] ConvertToByteArray(long key)
        {
            byte[] array = new byte[16 + arrayItems.Count * 8];
            Array.Copy(BitConverter.GetBytes(arrayItems.Count), 0, array, 0, 4);
            Array.Copy(BitConverter.GetBytes(key), 0, array, 4, 8);
            Array.Copy(BitConverter.GetBytes(lcbTotal), 0, array, 12, 4);
            for (int counter = 0; counter < arrayItems.Count; counter++)
                Array.Copy(BitConverter.GetBytes(arrayItems[counter]), 0, array, 16 + counter * 8, 8);
            return array;
        }
    }

    /// <summary>
    /// Reads a byte array front to back.
    /// </summary>
    public class PSTRepairArrayManipulation
    {
        private readonly byte[] array;
        private int position;

        public PSTRepairArrayManipulation(byte[] array)
        {
            this.array = array;
        }

        public byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            Array.Copy(array, position, bytes, 0, count);
            position += count;
            return bytes;
        }
    }
}
