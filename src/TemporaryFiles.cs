using System.IO;

namespace PSTRepairWizard
{
    /// <summary>
    /// Files that hold an attachment's data for a moment, under the attachment's own name.
    /// </summary>
    public class TemporaryFiles
    {
        /// <summary>
        /// Writes the data to a file of that name in a new temporary folder and returns its path.
        /// </summary>
        public string CreateTemporaryFile(byte[] data, string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        public void DeleteTemporaryFile(string path)
        {
            File.Delete(path);
            Directory.Delete(Path.GetDirectoryName(path));
        }
    }
}
