// Stand-in for Aspose.Email.Storage.Pst (PersonalStorage, FolderInfo): a paid library that is
// not served here, and no served package writes PST files.
using System;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public class PersonalStorage : IDisposable
    {
        public static PersonalStorage Create(string fileName, FileFormatVersion version)
        {
            throw new NotImplementedException();
        }

        public StoreInfo Store { get; private set; }
        public FolderInfo RootFolder { get; private set; }

        public void Dispose()
        {
        }
    }

    public class StoreInfo
    {
        public void ChangeDisplayName(string displayName)
        {
            throw new NotImplementedException();
        }
    }

    public class FolderInfo
    {
        public FolderInfo AddSubFolder(string name)
        {
            return AddSubFolder(name, null);
        }

        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            throw new NotImplementedException();
        }

        public FolderInfo GetSubFolder(string name)
        {
            throw new NotImplementedException();
        }
    }
}
