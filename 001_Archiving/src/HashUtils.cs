/*
 * Hashes a file's contents with a caller-chosen algorithm and returns the digest as uppercase hex
 * without separators, e.g. the bytes AB-01 become AB01. The shared instances in HashAlgorithms
 * hold state while hashing, so one instance must not be used by two threads at once.
 */
using System.IO;
using System.Security.Cryptography;

namespace Archiving
{
    public class HashUtils
    {
        public static class HashAlgorithms
        {
            public static readonly HashAlgorithm Md5 = new MD5CryptoServiceProvider();
            public static readonly HashAlgorithm Sha1 = new SHA1Managed();
            public static readonly HashAlgorithm Sha256 = new SHA256Managed();
            public static readonly HashAlgorithm Sha384 = new SHA384Managed();
            public static readonly HashAlgorithm Sha512 = new SHA512Managed();
        }
        public static string ComputeFileHash(string filename, HashAlgorithm algorithm)
        {
            using (var stream = new BufferedStream(File.OpenRead(filename), 100000))
            {
                return BitConverter.ToString(algorithm.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
    }
}
