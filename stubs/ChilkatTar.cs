// Stand-in for Chilkat.Tar (a licensed component, not served here). UnlockComponent is its
// licence check: no key is accepted, so it always refuses.
namespace Chilkat
{
    public class Tar
    {
        public string WriteFormat { get; set; }

        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        public bool AddDirRoot(string dirPath)
        {
            throw new System.NotImplementedException();
        }

        public bool WriteTarGz(string tarGzPath)
        {
            throw new System.NotImplementedException();
        }
    }
}
