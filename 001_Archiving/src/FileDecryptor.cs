using System.Security.Cryptography;

// Stand-in for the download cache's hidden decryptor, which is not in the sources: no working
// decryptor is written. No file is taken as encrypted (B answers false), ay leaves the file as it
// is, and a throws CryptographicException.
namespace Archiving
{
    internal static class FileDecryptor
    {
        public static bool B(string path) { return false; }
        public static void ay(string path) { }
        public static MemoryStream a(string path) { throw new CryptographicException(); }
    }
}
