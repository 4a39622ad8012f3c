/*
 * Keeps PSTRepairReader block tables in a temporary disk file so they need not stay in memory, one
 * record per string index. InitializeVramWriting must run first: it replaces any earlier temp file
 * and opens a fresh read/write stream and a new index. SaveRecord serialises a reader's three
 * block dictionaries into one buffer, appends it, records its start and end offsets under the
 * index and clears the reader's dictionaries. ReadRecord looks the offsets up and rebuilds the
 * dictionaries from the same layout, and DeleteFile closes the stream and removes the file. All
 * state is static, so every caller shares one store.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PSTRepairWizard.GUI
{
    public class StorageFile
    {
        private static string filePath;

        /// <summary>
        /// Byte range of one saved record in the temp file, with end minus start giving its length.
        /// </summary>
        private struct Entry
        {
            public long fileStartPosition;
            public long fileEndPosition;
        }

        /// <summary>
        /// Maps a caller's index string to its record's range. SaveRecord's Add throws for an index
        /// already present.
        /// </summary>
        private static SortedDictionary<string, Entry> myIndexDic;

        private static long memoryStartIndex;
        private static int memorySize;
        private static FileStream VRAMStream;

        private static void Verify(PSTRepairReader pstObj, int index)
        {
            try
            {
                PSTRepairReader newpstObj = new PSTRepairReader();
                StorageFile.ReadRecord(index.ToString(), ref newpstObj);

                List<long> ntableKeys = new List<long>(newpstObj.PstTableBlocks.Keys);
                List<long> ltableKeys = new List<long>(pstObj.PstTableBlocks.Keys);
                for (int counter = 0; counter < ntableKeys.Count; counter++)
                {
                    long oldOffset = pstObj.PstTableBlocks[ltableKeys[counter]].startOffset;
                    if (oldOffset != newpstObj.PstTableBlocks[ntableKeys[counter]].startOffset) { }
                    if (pstObj.PstTableBlocks[ltableKeys[counter]].dataSize != newpstObj.PstTableBlocks[ntableKeys[counter]].dataSize) { }
                    if (pstObj.PstTableBlocks[ltableKeys[counter]].encType != newpstObj.PstTableBlocks[ntableKeys[counter]].encType) { }
                }

                ntableKeys = new List<long>(newpstObj.PstOtherBlocks.Keys);
                ltableKeys = new List<long>(pstObj.PstOtherBlocks.Keys);
                for (int counter = 0; counter < ntableKeys.Count; counter++)
                {
                    long oldOffset = pstObj.PstOtherBlocks[ltableKeys[counter]].startOffset;
                    if (oldOffset != newpstObj.PstOtherBlocks[ntableKeys[counter]].startOffset) { }
                    if (pstObj.PstOtherBlocks[ltableKeys[counter]].dataSize != newpstObj.PstOtherBlocks[ntableKeys[counter]].dataSize) { }
                }

                ntableKeys = new List<long>(newpstObj.PstArrayBlocks.Keys);
                ltableKeys = new List<long>(pstObj.PstArrayBlocks.Keys);
                for (int counter = 0; counter < ntableKeys.Count; counter++)
                {
                    int arrayItemOffset = pstObj.PstArrayBlocks[ltableKeys[counter]].arraySize;
                    if (arrayItemOffset != newpstObj.PstArrayBlocks[ntableKeys[counter]].arraySize) { }

                    List<ulong> totalArrayItems = pstObj.PstArrayBlocks[ltableKeys[counter]].arrayItems;
                    List<ulong> arrayItems = newpstObj.PstArrayBlocks[ntableKeys[counter]].arrayItems;
                    if (totalArrayItems.Count != arrayItems.Count) { }

                    for (int subCounter = 0; subCounter < totalArrayItems.Count; subCounter++)
                    {
                        if (totalArrayItems[subCounter] == arrayItems[subCounter]) { }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Closes the stream before deleting the file it has open. Any failure is passed to
        /// Constants.ShowExceptionMessage rather than thrown.
        /// </summary>
        public static void DeleteFile()
        {
            try
            {
                if (VRAMStream != null)
                {
                    VRAMStream.Close();
                    VRAMStream.Dispose();
                }

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception e)
            {
                Constants.ShowExceptionMessage(e);
            }
        }

        /// <summary>
        /// Calling this again starts over: the previous stream is closed and its file deleted, and
        /// a failed delete is ignored. On the first call filePath is null, File.Exists returns
        /// false and nothing is deleted. Path.GetTempFileName creates an empty file with a unique
        /// name, and FileMode.Create opens it truncated.
        /// </summary>
        public static void InitializeVramWriting()
        {
            if (VRAMStream != null)
            {
                VRAMStream.Close();
                VRAMStream.Dispose();
            }

            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch { }
            }

            filePath = Path.GetTempFileName();
            VRAMStream = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite);
            myIndexDic = new SortedDictionary<string, Entry>();
        }

        /// <summary>
        /// Rebuilds the reader's three dictionaries from the record saved under index, replacing
        /// whatever they held. The layout read is a 4-byte count followed by an 8-byte key and 13
        /// bytes per table block, then a 4-byte count followed by an 8-byte key and 12 bytes per
        /// other block. Last comes a 4-byte count followed, per array block, by a 4-byte item count
        /// n, an 8-byte key and n*8+4 bytes. Any exception is swallowed, leaving pstObj with
        /// whatever had been rebuilt by then.
        /// </summary>
        public static void ReadRecord(string index, ref PSTRepairReader pstObj)
        {
            try
            {
                int tempPointer;
                long tokenVal;
                Entry tempEntry;

                // An unknown index leaves tempEntry at its default of 0 and 0, so an empty buffer
                // is read.
                myIndexDic.TryGetValue(index, out tempEntry);

                VRAMStream.Position = tempEntry.fileStartPosition;

                byte[] tempArr1 = new byte[tempEntry.fileEndPosition - tempEntry.fileStartPosition];

                VRAMStream.Read(tempArr1, 0, tempArr1.Length);

                pstObj.PstTableBlocks = new SortedDictionary<long, PSTRepairTableBlocks>();
                pstObj.PstOtherBlocks = new SortedDictionary<long, PSTRepairOtherBlocks>();
                pstObj.PstArrayBlocks = new SortedDictionary<long, PSTRepairArrayBlocks>();


                PSTRepairArrayManipulation arrayManipulation = new PSTRepairArrayManipulation(tempArr1);

                int ntableCount = BitConverter.ToInt32(arrayManipulation.ReadBytes(4), 0);
                for (tempPointer = 0; tempPointer < ntableCount; tempPointer++)
                {
                    tokenVal = BitConverter.ToInt64(arrayManipulation.ReadBytes(8), 0);

                    PSTRepairTableBlocks ta = new PSTRepairTableBlocks(arrayManipulation.ReadBytes(13));

                    pstObj.PstTableBlocks.Add(tokenVal, ta);
                }

                ntableCount = BitConverter.ToInt32(arrayManipulation.ReadBytes(4), 0);
                for (tempPointer = 0; tempPointer < ntableCount; tempPointer++)
                {
                    tokenVal = BitConverter.ToInt64(arrayManipulation.ReadBytes(8), 0);

                    PSTRepairOtherBlocks ta = new PSTRepairOtherBlocks(arrayManipulation.ReadBytes(12));

                    pstObj.PstOtherBlocks.Add(tokenVal, ta);
                }

                ntableCount = BitConverter.ToInt32(arrayManipulation.ReadBytes(4), 0);
                for (tempPointer = 0; tempPointer < ntableCount; tempPointer++)
                {
                    int arraySize = BitConverter.ToInt32(arrayManipulation.ReadBytes(4), 0);

                    tokenVal = BitConverter.ToInt64(arrayManipulation.ReadBytes(8), 0);

                    // Example: with n = 3 this reads 3*8+4 = 28 bytes after the key.
                    PSTRepairArrayBlocks ta = new PSTRepairArrayBlocks(arrayManipulation.ReadBytes(arraySize * 8 + 4), arraySize);

                    pstObj.PstArrayBlocks.Add(tokenVal, ta);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Serialises pstObj's dictionaries in the layout ReadRecord expects and appends them in
        /// one write. Only then are the three dictionaries set to null, so the caller must call
        /// ReadRecord before using them again. Any exception is swallowed.
        /// </summary>
        public static void SaveRecord(ref PSTRepairReader pstObj, string index)
        {
            try
            {
                byte[] tmp1, tempArr1;
                int tempPointer;

                Entry newEntry = new Entry();
                // The record goes at the end of the stream, wherever the last ReadRecord left the
                // position.
                newEntry.fileStartPosition = VRAMStream.Length;

                List<long> ntableKeys = new List<long>(pstObj.PstTableBlocks.Keys);
                List<long> ltableKeys = new List<long>(pstObj.PstOtherBlocks.Keys);
                List<long> atableKeys = new List<long>(pstObj.PstArrayBlocks.Keys);

                int arrayItemsCount = 0;
                int filePosition = 0;
                // Each array item takes 8 bytes in the record.
                for (tempPointer = 0; tempPointer < atableKeys.Count; tempPointer++)
                {
                    arrayItemsCount = arrayItemsCount + pstObj.PstArrayBlocks[atableKeys[tempPointer]].arrayItems.Count * 8;
                }

                // Each table block takes 21 bytes (8-byte key plus 13) and each other block 20 (8
                // plus 12). Each array block takes 16 (4-byte item count, 8-byte key and 4 more)
                // plus its item bytes, and the three counts take 12. Example: 2 table blocks, 1
                // other block and one array block with 3 items give 42 + 20 + 16 + 24 + 12 = 114
                // bytes.
                byte[] tempArr = new byte[ntableKeys.Count * 21 + ltableKeys.Count * 20 + atableKeys.Count * 16 + arrayItemsCount + 12];
                tempArr1 = null;

                Array.Copy(BitConverter.GetBytes(ntableKeys.Count), 0, tempArr, filePosition, 4);
                filePosition = filePosition + 4;

                for (tempPointer = 0; tempPointer < ntableKeys.Count; tempPointer++)
                {
                    PSTRepairTableBlocks nn = pstObj.PstTableBlocks[ntableKeys[tempPointer]];
                    // Only the first 21 bytes of the converted block are copied, matching the
                    // 8-byte key plus 13 bytes that ReadRecord reads back.
                    tempArr1 = nn.ConvertToByteArray(ntableKeys[tempPointer]);
                    Array.Copy(tempArr1, 0, tempArr, filePosition, 21);
                    filePosition = filePosition + 21;
                }

                Array.Copy(BitConverter.GetBytes(ltableKeys.Count), 0, tempArr, filePosition, 4);
                filePosition = filePosition + 4;

                for (tempPointer = 0; tempPointer < ltableKeys.Count; tempPointer++)
                {
                    PSTRepairOtherBlocks ll = pstObj.PstOtherBlocks[ltableKeys[tempPointer]];
                    tempArr1 = ll.ConvertToByteArray(ltableKeys[tempPointer]);
                    Array.Copy(tempArr1, 0, tempArr, filePosition, 20);
                    filePosition = filePosition + 20;
                }

                Array.Copy(BitConverter.GetBytes(atableKeys.Count), 0, tempArr, filePosition, 4);
                filePosition = filePosition + 4;
                for (tempPointer = 0; tempPointer < atableKeys.Count; tempPointer++)
                {

                    // An array block that throws is skipped without advancing filePosition, and
                    // the loop goes on with the next one.
                    try
                    {
                        PSTRepairArrayBlocks aa = pstObj.PstArrayBlocks[atableKeys[tempPointer]];
                        tmp1 = aa.ConvertToByteArray(atableKeys[tempPointer]);

                        Array.Copy(tmp1, 0, tempArr, filePosition, tmp1.Length);
                        filePosition = filePosition + tmp1.Length;
                    }
                    catch
                    {
                    }
                }

                newEntry.fileEndPosition = newEntry.fileStartPosition + tempArr.Length;

                // The index is added before writing, so a duplicate throws before the stream
                // changes and pstObj keeps its dictionaries.
                myIndexDic.Add(index, newEntry);
                VRAMStream.Position = newEntry.fileStartPosition;
                VRAMStream.Write(tempArr, 0, tempArr.Length);

                VRAMStream.Flush();

                // Dropping the dictionaries frees their memory, and the data then lives only in
                // the temp file.
                pstObj.PstTableBlocks = null;
                pstObj.PstOtherBlocks = null;
                pstObj.PstArrayBlocks = null;
            }
            catch
            {
              
            }
        }
    }
}
