using System.Collections.Generic;

namespace PSTRepairWizard.GUI
{
    /// <summary>
    /// One loaded source file and its reader.
    /// </summary>
    public class PSTRepairFileEntry
    {
        public string location;
        public PSTRepairReader reader;
    }

    /// <summary>
    /// Keeps the loaded files. Only the current file (_PstObj) holds its block tables in memory;
    /// the others wait in the StorageFile under their list index.
    /// </summary>
    public class PSTRepairFormController
    {
        public PSTRepairReader _PstObj;
        public List<PSTRepairFileEntry> _FilesList = new List<PSTRepairFileEntry>();

        /// <summary>
        /// Closes the current file, then scans a new file, builds its tree and makes it the current
        /// file. Returns null when the file is not a PST.
        /// </summary>
        public PSTRepairCustomTreeNode _AddPSTFile(string location)
        {
            _CloseFileHandles();
            PSTRepairReader reader = new PSTRepairReader();
            if (!reader.ReadFile(location))
                return null;
            reader.PstTree = new PSTRepairTreeBuilder(ref reader).BuildTree();
            string index = _FilesList.Count.ToString();
            _FilesList.Add(new PSTRepairFileEntry { location = location, reader = reader });
            StorageFile.SaveRecord(ref reader, index);
            return _GetPSTItemsFromFile(index);
        }

        /// <summary>
        /// Closes the current file and drops its block tables, which stay in the StorageFile.
        /// </summary>
        public void _CloseFileHandles()
        {
            if (_PstObj == null)
                return;
            _PstObj.CloseFile();
            _PstObj.PstTableBlocks = null;
            _PstObj.PstOtherBlocks = null;
            _PstObj.PstArrayBlocks = null;
        }

        /// <summary>
        /// Makes the file at list position index the current one and returns its tree.
        /// </summary>
        public PSTRepairCustomTreeNode _GetPSTItemsFromFile(string index)
        {
            _PstObj = _FilesList[int.Parse(index)].reader;
            StorageFile.ReadRecord(index, ref _PstObj);
            _PstObj.OpenFile();
            return _PstObj.PstTree;
        }
    }
}
