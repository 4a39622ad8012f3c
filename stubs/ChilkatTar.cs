// Stand-in for Chilkat.Tar (a licensed component, not served here). UnlockComponent is its
// licence check: no key is accepted, so it always refuses. The rest does its work through
// SharpZipLib.
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Chilkat
{
    public class Tar
    {
        private readonly List<string> roots = new List<string>();

        public string WriteFormat { get; set; }

        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        /// <summary>
        /// Adds the folder, under its own name, to what WriteTarGz packs.
        /// </summary>
        public bool AddDirRoot(string dirPath)
        {
            if (!Directory.Exists(dirPath))
                return false;
            roots.Add(Path.GetFullPath(dirPath));
            return true;
        }

        public bool WriteTarGz(string tarGzPath)
        {
            try
            {
                using (Stream gzip = new GZipOutputStream(File.Create(tarGzPath)))
                using (TarArchive archive = TarArchive.CreateOutputTarArchive(gzip))
                {
                    foreach (string root in roots)
                    {
                        archive.RootPath = Path.GetDirectoryName(root).Replace('\\', '/');
                        archive.WriteEntry(TarEntry.CreateEntryFromFile(root), true);
                    }
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
