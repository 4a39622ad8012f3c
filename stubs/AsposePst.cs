// Stand-in for Aspose.Email.Storage.Pst (PersonalStorage, FolderInfo): a paid library that is
// not served here, and no served package writes PST files. The file at the path is no PST but a
// zip container that grows as folders and items are added: a folder is a directory entry (its
// container class, if any, in the entry's comment), an email a .msg entry, a contact a .vcf
// entry, numbered within its folder; the store's display name is the zip comment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Aspose.Email.Mapi;
using ICSharpCode.SharpZipLib.Zip;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public class PersonalStorage : IDisposable
    {
        private FileStream file;
        private ZipOutputStream zip;
        internal string DisplayName = "";

        public static PersonalStorage Create(string fileName, FileFormatVersion version)
        {
            PersonalStorage storage = new PersonalStorage();
            storage.file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            storage.zip = new ZipOutputStream(storage.file);
            storage.Store = new StoreInfo(storage);
            storage.RootFolder = new FolderInfo(storage, "");
            return storage;
        }

        public StoreInfo Store { get; private set; }
        public FolderInfo RootFolder { get; private set; }

        /// <summary>
        /// Writes one entry and flushes it to the file, so the file's size shows it at once.
        /// </summary>
        internal void Write(string name, string comment, byte[] data)
        {
            if (zip == null)
                throw new ObjectDisposedException(nameof(PersonalStorage));
            ZipEntry entry = new ZipEntry(name) { Comment = comment };
            zip.PutNextEntry(entry);
            if (data != null)
                zip.Write(data, 0, data.Length);
            zip.CloseEntry();
            zip.Flush();
            file.Flush();
        }

        public void Dispose()
        {
            if (zip == null)
                return;
            zip.SetComment(DisplayName);
            zip.Dispose();
            zip = null;
        }
    }

    public class StoreInfo
    {
        private readonly PersonalStorage storage;

        internal StoreInfo(PersonalStorage storage)
        {
            this.storage = storage;
        }

        public void ChangeDisplayName(string displayName)
        {
            storage.DisplayName = displayName;
        }
    }

    public class FolderInfo
    {
        private readonly PersonalStorage storage;
        private readonly string path;
        private readonly Dictionary<string, FolderInfo> subFolders = new Dictionary<string, FolderInfo>(StringComparer.OrdinalIgnoreCase);
        private int items;

        internal FolderInfo(PersonalStorage storage, string path)
        {
            this.storage = storage;
            this.path = path;
        }

        public FolderInfo AddSubFolder(string name)
        {
            return AddSubFolder(name, null);
        }

        /// <summary>
        /// A folder name may stand only once in its parent.
        /// </summary>
        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            if (subFolders.ContainsKey(name))
                throw new InvalidOperationException("The folder " + name + " already exists.");
            FolderInfo folder = new FolderInfo(storage, path + name.Replace('/', '_') + "/");
            storage.Write(folder.path, containerClass, null);
            subFolders[name] = folder;
            return folder;
        }

        public FolderInfo GetSubFolder(string name)
        {
            FolderInfo folder;
            return subFolders.TryGetValue(name, out folder) ? folder : null;
        }

        public void AddMessage(MapiMessage message)
        {
            MemoryStream data = new MemoryStream();
            message.Save(data);
            storage.Write(path + (++items).ToString("D4") + ".msg", null, data.ToArray());
        }

        public void AddMapiMessageItem(MapiContact contact)
        {
            storage.Write(path + (++items).ToString("D4") + ".vcf", null, Encoding.UTF8.GetBytes(contact.ToVCard()));
        }
    }
}
