using System.IO;
using System.IO.Compression;

namespace SymeVel.Genome.Common
{
    public static class ZipCommon
    {
        /// <summary>
        /// Returns a gzip-compressed copy of bytes; Unzip reverses it.
        /// </summary>
        public static byte[] Zip(byte[] bytes)
        {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                // The GZipStream is disposed before mso.ToArray so that the final compressed block
                // and the trailer are written first.
                using (var gs = new GZipStream(mso, CompressionMode.Compress))
                {
                    CopyTo(msi, gs);
                }

                return mso.ToArray();
            }
        }

        public static byte[] Unzip(byte[] bytes)
        {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                {
                    CopyTo(gs, mso);
                }

                return mso.ToArray();
            }
        }

        /// <summary>
        /// Copies through a 4096-byte buffer until Read returns 0; neither stream is closed or
        /// rewound.
        /// </summary>
        public static void CopyTo(Stream src, Stream dest)
        {
            byte[] bytes = new byte[4096];

            int cnt;

            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
            {
                dest.Write(bytes, 0, cnt);
            }
        }
    }
}
