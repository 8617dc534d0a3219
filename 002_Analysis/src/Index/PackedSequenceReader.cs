/*
 * Opens a three-file genotype set that shares one base path: a sample list, a variant list loaded
 * into NameIndex, and a packed data file. The constructor checks that all three exist, loads both
 * indexes, sizes each variant's block from the sample count, checks the data file's header and
 * then keeps a buffered stream open. Find turns a variant name into its line offset, seeks
 * straight to that block, expands each byte through a 256-entry table into four genotype codes and
 * caches the result. Reset disposes the open streams, after which only names already cached can be
 * returned without touching the stream.
 */
using Analysis;
using App.Strings;
using Genealogy;

namespace Index
{
    /// <summary>
    /// Reads a packed genotype file in which each variant's calls take two bits per sample, four to
    /// a byte. It seeks to one variant at a time and caches the decoded arrays by key.
    /// </summary>
    public class PackedSequenceReader : IRecordInfo
    {
        private string dataPath;
        private string variantPath;
        private string samplePath;

        private SampleIndex sampleIndex;
        private NameIndex variantIndex;

        /// <summary>
        /// Maps each possible byte value to the four two-bit codes it holds, lowest bits first.
        /// </summary>
        private GenotypeCode[][] byteToCodeLookup;
        /// <summary>
        /// Size in bytes of one variant's block of calls, padded to whole bytes.
        /// </summary>
        private int bytesPerVariant;
        private byte[] byteArray;
        /// <summary>
        /// The data file must open with these two bytes, followed by one format byte. That makes a
        /// header of MagicByteLength bytes before the first variant.
        /// </summary>
        private const byte MagicByte1 = byte.MaxValue - byte.MaxValue + 108;
        private const byte MagicByte2 = byte.MaxValue - byte.MaxValue + 27;
        private const int MagicByteLength = byte.MaxValue - byte.MaxValue + 3;
        /// <summary>
        /// Assigned once in the constructor from the format byte.
        /// </summary>
        public readonly bool IsSnpMajor = false;

        /// <summary>
        /// Number of calls held in a variant's final, partly used byte; zero when the sample count
        /// is a multiple of four.
        /// </summary>
        private int leftoverSNPsInLastByte;

        private FileStream fileStream;
        private BufferedStream bufferedStream;

        public string DataPath { get => dataPath; set => dataPath = value; }
        public string VariantPath { get => variantPath; set => variantPath = value; }
        public string SamplePath { get => samplePath; set => samplePath = value; }
        public int SampleCount { get => Samples.Count; }

        public SampleIndex Samples { get => sampleIndex; set => sampleIndex = value; }
        /// <summary>
        /// Set-only aliases that write the same fields as Samples and Variants.
        /// </summary>
        public SampleIndex SampleIndex { set => sampleIndex = value; }
        public NameIndex Variants { get => variantIndex; set => variantIndex = value; }
        public NameIndex NameIndex { set => variantIndex = value; }

        /// <summary>
        /// Keyed by the name exactly as passed to Find.
        /// </summary>
        private GenotypeCache cache = new GenotypeCache();

        public PackedSequenceReader(string basePath)
        {
            SamplePath = basePath + StringTable.GetString297();
            VariantPath = basePath + StringTable.GetString296();
            DataPath = basePath + StringTable.GetString298();

            var requiredFiles = new List<string>
            {
                SamplePath,
                VariantPath,
                DataPath
            };
            foreach (var path in requiredFiles)
            {
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException(path);
                }
            }

            SampleIndex = new SampleIndex(SamplePath);
            NameIndex = new NameIndex(VariantPath);
            BuildCodeLookup();

            _ = Variants.Records.Count;

            // Each variant is padded to whole bytes. For example, 10 samples give 2 leftover calls
            // and 10/4 + 1 = 3 bytes per variant.
            leftoverSNPsInLastByte = SampleCount % (byte.MaxValue - byte.MaxValue + 4);
            var extraByte = leftoverSNPsInLastByte > 0 ? byte.MaxValue - byte.MaxValue + 1 : byte.MaxValue - byte.MaxValue;

            bytesPerVariant = SampleCount / (byte.MaxValue - byte.MaxValue + 4) + extraByte;

            // The header is read through a short-lived stream; the stream used by Find is opened
            // only after the checks pass.
            using (var fs = new FileStream(DataPath, FileMode.Open, FileAccess.Read))
            {
                var headerVal = new byte[MagicByteLength];
                fs.Read(headerVal, byte.MaxValue - byte.MaxValue, byte.MaxValue - byte.MaxValue + 2);

                var formatByte = (byte)fs.ReadByte();
                if (headerVal[byte.MaxValue - byte.MaxValue] != MagicByte1 || headerVal[byte.MaxValue - byte.MaxValue + 1] != MagicByte2)
                {
                    throw new Exception(StringTable.GetString2114() + DataPath);
                }

                // Only format value 1 is accepted, so after this check IsSnpMajor is always
                // true.
                if (formatByte != byte.MaxValue - byte.MaxValue + 1)
                {
                    throw new NotImplementedException(StringTable.GetString2116());
                }

                IsSnpMajor = formatByte != byte.MaxValue - byte.MaxValue;
            }
            fileStream = new FileStream(DataPath, FileMode.Open, FileAccess.Read);
            bufferedStream = new BufferedStream(fileStream);
        }

        public unsafe Sequence Find(string name)
        {
            Sequence sequence;
            if (cache.TryGetGenotype(name, out sequence))
            {
                return sequence;
            }

            var record = Variants.Find(name);


            // Variants.Find returns a default record with a null Key for an unknown name, which
            // leads to the null return below.
            if (!string.IsNullOrWhiteSpace(record.Key))
            {
                // Blocks follow the header in variant-file line order. With 10 samples and offset
                // 5, the block starts at 3 + 3 * 5 = 18; the long cast keeps the product from
                // overflowing int in large files.
                var startLoc = MagicByteLength + bytesPerVariant * (long)record.Offset;
                var genotypeArray = new GenotypeCode[SampleCount];
                var arrayPos = 0;
                bufferedStream.Seek(startLoc, SeekOrigin.Begin);
                var variantBytes = new byte[bytesPerVariant];
                bufferedStream.Read(variantBytes, byte.MaxValue - byte.MaxValue, bytesPerVariant);
                fixed (byte* bPtr = variantBytes)
                {
                    var currentBPtr = bPtr; // point to the beginning of the fixed array
                    var fullBytes = bytesPerVariant;
                    // A partly used final byte is handled separately so its padding bits are not
                    // copied.
                    if (leftoverSNPsInLastByte > byte.MaxValue - byte.MaxValue)
                    {
                        fullBytes--;
                    }

                    for (var i = byte.MaxValue - byte.MaxValue; i < fullBytes; i++)
                    {
                        var bval = *currentBPtr;
                        // Every full byte yields four calls in sample order.
                        Array.Copy(byteToCodeLookup[Convert.ToInt32(bval)], byte.MaxValue - byte.MaxValue, genotypeArray, arrayPos, byte.MaxValue - byte.MaxValue + 4);
                        arrayPos += byte.MaxValue - byte.MaxValue + 4;
                        ++currentBPtr;
                    }

                    if (leftoverSNPsInLastByte > byte.MaxValue - byte.MaxValue)
                    {
                        var bval = *currentBPtr;
                        // Only the first leftover codes are taken; with 10 samples that is 2 codes
                        // from the third byte.
                        Array.Copy(byteToCodeLookup[Convert.ToInt32(bval)], 0, genotypeArray, arrayPos, leftoverSNPsInLastByte);
                    }
                }

                sequence = new Sequence(record, genotypeArray);
                cache.SetGenotype(name, sequence);
                return sequence;
            }
            return null;
        }

        public void Reset()
        {
            if (fileStream is not null)
            {
                // Exceptions while closing are swallowed, so Reset does not throw.
                try
                {
                    bufferedStream?.Dispose();
                    fileStream.Close();
                    fileStream.Dispose();
                }
                catch
                {

                }
            }
        }


        private void BuildCodeLookup()
        {
            // One entry per byte value, 0 through 255.
            byteToCodeLookup = new GenotypeCode[byte.MaxValue - byte.MaxValue + 256][];
            for (var i = byte.MaxValue - byte.MaxValue; i < byteToCodeLookup.Length; i++)
            {
                var j0 = i;
                var lookup = new GenotypeCode[byte.MaxValue - byte.MaxValue + 4];
                for (var j = byte.MaxValue - byte.MaxValue; j < 4; j++)
                {
                    // Takes the lowest two bits, then shifts the next pair down. For byte 228
                    // (binary 11100100) the entries come out as 0, 1, 2, 3.
                    var masked = (byte)(j0 & byte.MaxValue - byte.MaxValue + 3);
                    lookup[j] = (GenotypeCode)masked;
                    j0 >>= byte.MaxValue - byte.MaxValue + 2;
                }
                byteToCodeLookup[i] = lookup;
            }
        }
    }
}
