/*
 * Converts a tab-separated variant text file, plain or gzip-compressed, into three outputs sharing
 * one base path: a sample list, a variant index and a packed genotype file. ConvertFile reads the
 * input twice. ReadSampleNames first scans the header for sample columns, then the data pass
 * filters each row by chromosome, position and single-base alleles. For every kept row it writes
 * one index line followed by one run of packed bytes, four samples per byte, so index lines and
 * genotype rows stay in the same order and every row has the same byte length. Genotype text goes
 * through FindFieldIndex, ParseGenotypeField, ParseGenotype and EncodeGenotype to become a two-bit
 * code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using App.Strings;

namespace Analysis
{
    /// <summary>
    /// 参考SNP文件解码器
    /// 功能：将模板文件转换为参考文件
    /// </summary>
    public static class StrandAligner
    {
        private const byte HeaderByte1 = 108;
        private const byte HeaderByte2 = 27;
        private const byte HeaderByte3 = 1;

        /// <summary>
        /// Returns a canonical chromosome label or null, and a null makes ConvertFile skip the row.
        /// After trimming and dropping a three-character prefix, four table-driven names map to
        /// fixed labels, and plain numbers 1 to 22 are rewritten in invariant form, so "07" becomes
        /// "7". Numbers outside that range give null unless one of the named forms matched first.
        /// </summary>
        private static string NormalizeChromosome(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            // 去掉前缀
            string text = value.Trim();
            if (text.StartsWith(StringTable.GetString281(), StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(3);
            }

            // 标准化染色体标识
            if (string.Equals(text, StringTable.GetString282(), StringComparison.OrdinalIgnoreCase) || string.Equals(text, StringTable.GetString283(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString284();
            }
            
            if (string.Equals(text, StringTable.GetString285(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString286();
            }
            
            if (string.Equals(text, StringTable.GetString287(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString288();
            }
            
            if (string.Equals(text, StringTable.GetString289(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString290();
            }

            // 数字染色体
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) && (number >= 1 && number <= 22))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }

            return null;
        }

        /// <summary>
        /// Accepts exactly one character from A, C, G or T in either case; null, empty,
        /// multi-character and the table's placeholder string are rejected.
        /// </summary>
        private static bool IsSingleBase(string allele)
        {
            if (string.IsNullOrEmpty(allele) || allele == StringTable.GetString34())
            {
                return false;
            }
            if (allele.Length != 1)
            {
                return false;
            }

            char c = allele[0];
            switch (c)
            {
                case 'A':
                case 'C':
                case 'G':
                case 'T':
                case 'a':
                case 'c':
                case 'g':
                case 't':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 将模板文件转换为参考文件
        /// </summary>
        /// <param name="tmpltFilePath">模板文件路径</param>
        /// <param name="outputPath">输出文件路径（不含扩展名）</param>
        public static void ConvertFile(string tmpltFilePath, string outputPath)
        {
            // All checks, including the sample-name read that throws when no names are found, run
            // before any output is created, so a failure here leaves no files behind.
            if (string.IsNullOrWhiteSpace(tmpltFilePath))
            {
                throw new ArgumentException(StringTable.GetString291(), StringTable.GetString292());
            }
            if (string.IsNullOrWhiteSpace(outputPath))
            {
                throw new ArgumentException(StringTable.GetString293(), StringTable.GetString294());
            }
            if (!File.Exists(tmpltFilePath))
            {
                throw new FileNotFoundException(StringTable.GetString295(), tmpltFilePath);
            }

            // The three outputs share outputPath as a base with different table suffixes; existing
            // files at those paths are overwritten.
            string indexPath = outputPath + StringTable.GetString296();
            string samplesPath = outputPath + StringTable.GetString297();
            string genotypePath = outputPath + StringTable.GetString298();

            List<string> sampleNames = new List<string>();
            long lineCount;
            // This first full read collects sample names only; the data lines are read again below
            // with a fresh reader.
            ReadSampleNames(tmpltFilePath, sampleNames, out lineCount);

            using StreamWriter indexWriter = new StreamWriter(indexPath, append: false, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
            using StreamWriter samplesWriter = new StreamWriter(samplesPath, append: false, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
            using FileStream genotypeStream = new FileStream(genotypePath, FileMode.Create, FileAccess.Write, FileShare.None);
            
            // These three fixed bytes precede every packed row, so row data starts at offset 3.
            genotypeStream.WriteByte(HeaderByte1);
            genotypeStream.WriteByte(HeaderByte2);
            genotypeStream.WriteByte(HeaderByte3);
            
            // Each name is written twice, tab-separated, followed by a table string, in header
            // order; that order is also the order of the two-bit codes in every genotype row.
            foreach (string sampleName in sampleNames)
            {
                samplesWriter.Write(sampleName);
                samplesWriter.Write('\t');
                samplesWriter.Write(sampleName);
                samplesWriter.Write(StringTable.GetString299());
            }
            samplesWriter.Flush();

            using StreamReader reader = OpenReader(tmpltFilePath);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Empty lines and lines starting with '#' are skipped, and rows with fewer than
                // ten columns have no sample column and are dropped.
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                string[] fields = line.Split('\t');
                if (fields.Length < 10)
                {
                    continue;
                }

                string chromosome = fields[0];
                string positionText = fields[1];
                string id = fields[2];
                string reference = fields[3];
                string alternates = fields[4];
                string format = fields[8];
                // When the alternate column holds the placeholder, the reference stands in as the
                // alternate; otherwise only the first comma-separated alternate is used, so "G,T"
                // yields G.
                string alternate = ((alternates == StringTable.GetString34()) ? reference : alternates.Split(',')[0]);
                // True whenever a distinct alternate exists, for example reference A with
                // alternate G. It then swaps the allele order in the index line and the homozygous
                // codes in EncodeGenotype.
                bool isInsertion = !string.Equals(reference, alternate, StringComparison.Ordinal) && alternate != StringTable.GetString34();

                string normalizedChromosome = NormalizeChromosome(chromosome);
                if (normalizedChromosome == null)
                {
                    continue;
                }
                if (!int.TryParse(positionText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var position))
                {
                    continue;
                }
                
                bool referenceValid = IsSingleBase(reference);
                // When isInsertion is false, a valid reference alone passes this check. A
                // multi-base allele such as AT drops the row.
                bool alternateValid = IsSingleBase(alternate) || (!isInsertion && IsSingleBase(reference));
                if (!referenceValid || !alternateValid)
                {
                    continue;
                }

                // Both branches write chromosome, id, position and the two alleles, differing only
                // in allele order: alternate first when isInsertion is true. A missing id is
                // replaced by the raw, un-normalized chromosome, a table separator and the
                // position.
                if (isInsertion)
                {
                    indexWriter.Write(normalizedChromosome);
                    indexWriter.Write('\t');
                    indexWriter.Write((string.IsNullOrEmpty(id) || id == StringTable.GetString34()) ? (chromosome + StringTable.GetString78() + position.ToString(CultureInfo.InvariantCulture)) : id);
                    indexWriter.Write(StringTable.GetString300());
                    indexWriter.Write(position.ToString(CultureInfo.InvariantCulture));
                    indexWriter.Write('\t');
                    indexWriter.Write(alternate);
                    indexWriter.Write('\t');
                    indexWriter.Write(reference);
                    indexWriter.Write('\n');
                }
                else
                {
                    indexWriter.Write(normalizedChromosome);
                    indexWriter.Write('\t');
                    indexWriter.Write((string.IsNullOrEmpty(id) || id == StringTable.GetString34()) ? (chromosome + StringTable.GetString78() + position.ToString(CultureInfo.InvariantCulture)) : id);
                    indexWriter.Write(StringTable.GetString300());
                    indexWriter.Write(position.ToString(CultureInfo.InvariantCulture));
                    indexWriter.Write('\t');
                    indexWriter.Write(reference);
                    indexWriter.Write('\t');
                    indexWriter.Write(alternate);
                    indexWriter.Write('\n');
                }

                // Returns -1 when the format column lacks the key, in which case the whole sample
                // column is parsed as the genotype.
                int genotypeIndex = FindFieldIndex(format, StringTable.GetString62());
                List<byte> codes = new List<byte>(sampleNames.Count);
                for (int i = 0; i < sampleNames.Count; i++)
                {
                    // A row with fewer sample columns than the header named throws
                    // IndexOutOfRangeException at fields[9 + i]; extra columns are ignored.
                    byte code = EncodeGenotype(ParseGenotypeField(fields[9 + i], genotypeIndex), isInsertion);
                    codes.Add(code);
                }

                // Ceiling of count / 4: six samples give 6 / 4 = 1, plus 1 for the remainder, so
                // two bytes.
                int byteCount = codes.Count / 4 + ((codes.Count % 4 == 0) ? 0 : 1);
                for (int j = 0; j < byteCount; j++)
                {
                    // Sample k lands in byte k / 4 at bit 2 * (k % 4), lowest bits first. Codes 2,
                    // 0, 3, 1 pack as 2 + (0 << 2) + (3 << 4) + (1 << 6) = 114. Bit pairs past the
                    // last sample stay zero.
                    int offset = j * 4;
                    int shift0 = 0;
                    int shift1 = 2;
                    int shift2 = 4;
                    int shift3 = 6;
                    byte packed = 0;
                    if (offset < codes.Count)
                    {
                        packed = (byte)(packed | (codes[offset] << shift0));
                    }
                    if (offset + 1 < codes.Count)
                    {
                        packed = (byte)(packed | (codes[offset + 1] << shift1));
                    }
                    if (offset + 2 < codes.Count)
                    {
                        packed = (byte)(packed | (codes[offset + 2] << shift2));
                    }
                    if (offset + 3 < codes.Count)
                    {
                        packed = (byte)(packed | (codes[offset + 3] << shift3));
                    }
                    genotypeStream.WriteByte(packed);
                }
            }
        }

        /// <summary>
        /// Chooses gzip decompression by a case-insensitive file-name suffix only, not by content.
        /// Both readers decode UTF-8, and disposing the returned reader also closes the streams
        /// beneath it.
        /// </summary>
        private static StreamReader OpenReader(string path)
        {
            if (path.EndsWith(StringTable.GetString226(), StringComparison.OrdinalIgnoreCase))
            {
                FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                return new StreamReader(new GZipStream(stream, CompressionMode.Decompress), Encoding.UTF8);
            }
            return new StreamReader(path, Encoding.UTF8);
        }

        /// <summary>
        /// Reads only the leading lines that start with the first table prefix and stops at the
        /// first line that does not. A line starting with the second table string contributes its
        /// columns from the tenth on as sample names, and several such lines all append. Finding no
        /// names at all throws InvalidOperationException.
        /// </summary>
        private static void ReadSampleNames(string tmpltPath, List<string> sampleNames, out long lineCount)
        {
            lineCount = 0L;

            using (StreamReader reader = OpenReader(tmpltPath))
            {
                string text;
                while ((text = reader.ReadLine()) != null)
                {
                    if (!text.StartsWith(StringTable.GetString7()))
                    {
                        break;
                    }
                    if (text.StartsWith(StringTable.GetString301()))
                    {
                        string[] columns = text.Split('\t');
                        for (int i = 9; i < columns.Length; i++)
                        {
                            sampleNames.Add(columns[i]);
                        }
                    }
                }
            }
            
            if (sampleNames.Count == 0)
            {
                throw new InvalidOperationException(StringTable.GetString302());
            }
        }

        /// <summary>
        /// Matches keys case-insensitively and returns the first match, so format "A:B:C" with key
        /// "b" gives 1.
        /// </summary>
        private static int FindFieldIndex(string format, string key)
        {
            if (string.IsNullOrEmpty(format))
            {
                return -1;
            }
            string[] keys = format.Split(':');
            for (int i = 0; i < keys.Length; i++)
            {
                if (string.Equals(keys[i], key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Picks the colon-separated field at fieldIndex; too few fields count as missing.
        /// </summary>
        private static Tuple<int?, int?> ParseGenotypeField(string sampleField, int fieldIndex)
        {
            if (fieldIndex < 0)
            {
                return ParseGenotype(sampleField);
            }

            string[] parts = sampleField.Split(':');
            if (fieldIndex >= parts.Length)
            {
                return new Tuple<int?, int?>(null, null);
            }
            return ParseGenotype(parts[fieldIndex]);
        }

        /// <summary>
        /// '|' and '/' are treated alike. A lone number stands for both alleles, so "1" gives (1,
        /// 1). With two or more parts only the first two count, so "0/1/1" gives (0, 1). An
        /// unparseable or negative allele, as in "0/-1", makes the whole call missing.
        /// </summary>
        private static Tuple<int?, int?> ParseGenotype(string genotype)
        {
            if (string.IsNullOrEmpty(genotype))
            {
                return new Tuple<int?, int?>(null, null);
            }
            genotype = genotype.Replace('|', '/');
            if (genotype == StringTable.GetString64() || genotype == StringTable.GetString34())
            {
                return new Tuple<int?, int?>(null, null);
            }

            string[] alleles = genotype.Split('/');
            if (alleles.Length == 1)
            {
                if (!int.TryParse(alleles[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var single))
                {
                    return new Tuple<int?, int?>(null, null);
                }
                return new Tuple<int?, int?>(single, single);
            }

            if (alleles.Length >= 2)
            {
                if (!int.TryParse(alleles[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var first))
                {
                    first = -1;
                }
                if (!int.TryParse(alleles[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var second))
                {
                    second = -1;
                }
                if (first < 0 || second < 0)
                {
                    return new Tuple<int?, int?>(null, null);
                }
                return new Tuple<int?, int?>(first, second);
            }
            return new Tuple<int?, int?>(null, null);
        }

        /// <summary>
        /// Code 1 means missing or any allele other than 0 and 1, and 2 means heterozygous. Codes 0
        /// and 3 are the homozygous calls, swapped when alternateFirst is true. For example, "0/2"
        /// gives 1 and "1/0" gives 2.
        /// </summary>
        private static byte EncodeGenotype(Tuple<int?, int?> alleles, bool alternateFirst)
        {
            if (alleles == null || !alleles.Item1.HasValue || !alleles.Item2.HasValue)
            {
                return 1;
            }

            int value = alleles.Item1.Value;
            int value2 = alleles.Item2.Value;
            if (value == 0 && value2 == 0)
            {
                return (byte)(alternateFirst ? 3 : 0);
            }
            if (value == 1 && value2 == 1)
            {
                return (byte)(alternateFirst ? 0 : 3);
            }
            if ((value == 0 && value2 == 1) || (value == 1 && value2 == 0))
            {
                return 2;
            }
            return 1;
        }
    }
}
