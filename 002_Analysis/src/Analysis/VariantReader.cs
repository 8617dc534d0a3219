/*
 * Reads VCF genotype data into per-sample maps of single-base variants keyed by uppercased ID,
 * from a plain file, a gzip file or a file inside a zip archive. The public methods extract a zip
 * to a temporary file when needed, open a StreamReader through OpenVcfReader and consume the
 * header with ReadVcfSamples to learn the sample columns. The two variant readers then scan data
 * lines. For each line they split the first nine tab fields with TryGetTabSeparatedFieldOffsets,
 * find the GT position with GetGenotypeFieldIndex, locate each wanted sample column and turn its
 * GT value into a two-letter genotype with TryGetAllele. A finally block deletes the extracted
 * temporary file once reading ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using App.Strings;

namespace Analysis
{
    public class VariantReader
    {
        /// <summary>
        /// Returns one RecordSet per selected sample, in header order. When snpDict is non-empty it
        /// acts as a whitelist of IDs; only its keys are checked and its values are unused.
        /// sampleType narrows output to the first header sample whose name matches
        /// case-insensitively; a blank or unmatched sampleType falls back to every sample.
        /// </summary>
        public List<RecordSet> ReadVariants(string vcfPath, Dictionary<string, string> snpDict, string sampleType = "")
        {
            var result = new List<RecordSet>();
            var samplesSnpDict = new Dictionary<string, Dictionary<string, Record>>();
            // Set only when a zip was extracted, so the finally block deletes the temporary copy
            // and never the caller's file.
            bool deleteAfter = false;
            if (CompressionUtils.IsZipFile(vcfPath))
            {
                // From here vcfPath names the extracted temporary file, which is both what the
                // reader opens and what gets deleted afterwards.
                vcfPath = CompressionUtils.ExtractZipToTemp(vcfPath);
                deleteAfter = true;
            }
            try
            {
                bool isStreamReader;
                using (var sr = OpenVcfReader(vcfPath, out isStreamReader))
                {
                    // Reading stops on the column-header line, so the loop below starts on the
                    // line after it.
                    var samples = ReadVcfSamples(sr);
                    // When a sample name is given, restrict to that sample
                    List<int> sampleIndices = new List<int>();
                    if (!string.IsNullOrWhiteSpace(sampleType))
                    {
                        for (int i = 0; i < samples.Count; i++)
                        {
                            if (string.Equals(samples[i], sampleType, StringComparison.OrdinalIgnoreCase))
                            {
                                sampleIndices.Add(i);
                                // Only the first matching column is kept, even if the header
                                // repeats the name.
                                break;
                            }
                        }
                        // An unknown sample name silently falls back to all columns, so the caller
                        // gets every sample rather than an empty result.
                        if (sampleIndices.Count == 0)
                        {
                            for (int i = 0; i < samples.Count; i++)
                            {
                                sampleIndices.Add(i);
                            }
                        }
                        else
                        {
                            // The list now holds the caller's spelling of the name, so samples[0]
                            // below and the output Name and Header use sampleType's casing, while
                            // sampleIndices still holds the real column number.
                            samples = new List<string> { sampleType };
                        }
                    }
                    else
                    {
                        for (int i = 0; i < samples.Count; i++)
                        {
                            sampleIndices.Add(i);
                        }
                    }
                    // Pre-sizes each sample's map. With a whitelist, no sample can gain more than
                    // snpDict.Count entries, because only whitelisted IDs pass; otherwise a fixed
                    // 200,000 is used.
                    int capacity = snpDict?.Count > 0 ? snpDict.Count : 200_000;
                    foreach (var s in samples)
                    {
                        samplesSnpDict[s] = new Dictionary<string, Record>(capacity);
                    }
                    // Reused for every line: index k holds the start and exclusive end of tab
                    // field k for the nine fixed VCF columns CHROM, POS, ID, REF, ALT, QUAL,
                    // FILTER, INFO and FORMAT.
                    var positionScratch = new int[9];
                    var endScratch = new int[9];
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Blank, header and under-10-character lines are skipped; the Length == 0
                        // test runs first so line[0] is never read on an empty line.
                        if (line.Length == 0 || line[0] == '#' || line.Length < 10)
                        {
                            continue;
                        }
                        // Lines with fewer than nine tab-separated fields are dropped; only fields
                        // 0 to 8 are recorded, and the sample columns are walked separately below.
                        if (!TryGetTabSeparatedFieldOffsets(line.AsSpan(), positionScratch, endScratch))
                        {
                            continue;
                        }
                        string chrom = line.Substring(positionScratch[0], endScratch[0] - positionScratch[0]);
                        int posStart = positionScratch[1];
                        string pos = line.Substring(posStart, endScratch[1] - posStart);
                        // An ID of a single '.' carries no identifier, and records are keyed by
                        // ID, so such lines cannot be stored.
                        int idLength = endScratch[2] - positionScratch[2];
                        // handle 'id == "."'
                        if (idLength == 1 && line[positionScratch[2]] == '.')
                        {
                            continue;
                        }
                        string idStr = line.Substring(positionScratch[2], idLength);
                        // The uppercased ID is both the map key and the whitelist lookup key,
                        // while Rsid keeps the file's spelling. For example, rs123 and RS123 on
                        // two lines share one key, and only the first is stored.
                        string rsid = idStr.ToUpperInvariant();
                        // The whitelist is consulted only when it has entries; a null or empty
                        // snpDict lets every ID through.
                        if (snpDict is { Count: > 0 } && !snpDict.ContainsKey(rsid))
                        {
                            continue;
                        }
                        // ref and alt must be single chars
                        int refLength = endScratch[3] - positionScratch[3];
                        // Only single-base REF and ALT pass, so indels and multi-allelic ALT lists
                        // such as A,G are dropped.
                        if (refLength != 1)
                        {
                            continue;
                        }
                        // A lowercase base in the file still yields uppercase genotype letters.
                        char refChar = NormalizeAllele(line[positionScratch[3]]);
                        int altLength = endScratch[4] - positionScratch[4];
                        if (altLength != 1)
                        {
                            continue;
                        }
                        char altChar = NormalizeAllele(line[positionScratch[4]]);
                        // Finds which colon-separated FORMAT key is GT; lines without GT have no
                        // genotype to read and are skipped.
                        int indexFormat = GetGenotypeFieldIndex(line.Substring(positionScratch[8], endScratch[8] - positionScratch[8]));
                        if (indexFormat < 0)
                        {
                            continue;
                        }
                        string chr = NormalizeChrom(chrom);
                        // Sample columns begin one past the tab that ends FORMAT. When FORMAT is
                        // the last field this lands past lineEnd, and the column searches below
                        // find nothing.
                        int sampleIndexCur = endScratch[8] + 1;
                        int lineEnd = line.Length;
                        // Fast path for one selected column: it jumps straight to that column
                        // instead of testing each one in turn.
                        if (sampleIndices.Count == 1)
                        {
                            int targetSampleIdx = sampleIndices[0];
                            // targetSampleIdx counts sample columns from zero starting after
                            // FORMAT, the same order ReadVcfSamples used for the header names.
                            if (!TryGetFormatMemberRange(line, sampleIndexCur, lineEnd, targetSampleIdx, out var targetSampleStart, out var targetSampleEnd))
                            {
                                continue;
                            }
                            // formatValueLength is a length, not an end offset; an empty GT value
                            // is skipped.
                            if (!TryGetFormatMember(line, targetSampleStart, targetSampleEnd, indexFormat, out var formatValueStart, out var formatValueLength) || formatValueLength <= 0)
                            {
                                continue;
                            }
                            // No-call results, the StringTable value TryGetAllele returns for
                            // missing or unusable GT, are not stored.
                            if (TryGetAllele(line, formatValueStart, formatValueLength, refChar, altChar, out var genotype) && genotype != StringTable.GetString303())
                            {
                                var snpDataValue = new Record();
                                snpDataValue.Rsid = idStr;
                                snpDataValue.Chromosome = chr;
                                snpDataValue.Position = pos;
                                snpDataValue.Genotype = genotype;
                                var targetSampleName = samples[0];
                                // If an ID appears on several lines, the first stored record wins
                                // and later ones are ignored.
                                if (!samplesSnpDict[targetSampleName].ContainsKey(rsid))
                                {
                                    samplesSnpDict[targetSampleName].Add(rsid, snpDataValue);
                                }
                            }
                            continue;
                        }
                        int currentSampleIdx = 0;
                        int tokenStart = sampleIndexCur;
                        // Walks the sample columns, treating i == lineEnd as a closing tab so the
                        // last column is processed too. For example, with columns 0/1 and 1/1
                        // after FORMAT, the first tab closes column 0 and reaching lineEnd closes
                        // column 1.
                        for (int i = sampleIndexCur; i <= lineEnd; i++)
                        {
                            if (i != lineEnd && line[i] != '\t')
                            {
                                continue;
                            }
                            // Maps the column number to its position in samples. In this branch
                            // samples is the full header list, so the position equals the column
                            // number.
                            int oldIndex = sampleIndices.IndexOf(currentSampleIdx);
                            if (oldIndex >= 0
                                && TryGetFormatMember(line, tokenStart, i, indexFormat, out var formatValueStart, out var formatValueLength)
                                && formatValueLength > 0
                                && TryGetAllele(line, formatValueStart, formatValueLength, refChar, altChar, out var genotype)
                                && genotype != StringTable.GetString303())
                            {
                                var snpDataValue = new Record();
                                snpDataValue.Rsid = idStr;
                                snpDataValue.Chromosome = chr;
                                snpDataValue.Position = pos;
                                snpDataValue.Genotype = genotype;
                                var targetSampleName = samples[oldIndex];
                                if (!samplesSnpDict[targetSampleName].ContainsKey(rsid))
                                {
                                    samplesSnpDict[targetSampleName].Add(rsid, snpDataValue);
                                }
                            }
                            currentSampleIdx++;
                            tokenStart = i + 1;
                            // Stops once past the highest selected column, so trailing columns are
                            // not scanned.
                            if (currentSampleIdx > sampleIndices[sampleIndices.Count - 1])
                            {
                                break;
                            }
                        }
                    }
                    // Every selected sample yields a RecordSet, even one that got no records, in
                    // which case Entries is empty.
                    foreach (var sample in samples)
                    {
                        var variantSet = new RecordSet();
                        variantSet.Entries = samplesSnpDict[sample];
                        variantSet.Format = RawDataFormat.Vcf;
                        variantSet.Name = sample;
                        // Header is a StringTable prefix followed by the sample name.
                        variantSet.Header = StringTable.GetString304() + sample;
                        result.Add(variantSet);
                    }
                }
            }
            finally
            {
                // Runs even when parsing throws, so the extracted copy does not outlive the call.
                // A failed delete is swallowed so it cannot replace a pending exception or the
                // result.
                if (deleteAfter && File.Exists(vcfPath))
                {
                    try { File.Delete(vcfPath); } catch { /* ignore */ }
                }
            }
            return result;
        }
        /// <summary>
        /// Return the sample names for a vcf file. Supports .vcf, .vcf.gz, and zip archives.
        /// </summary>
        /// <param name="vcfPath">local file path to .vcf, .vcf.gz or a zip archive</param>
        /// <returns>list of sample names; empty if #CHROM header not found</returns>
        public List<string> ReadSampleNames(string vcfPath)
        {
            var result = new List<string>();
            bool deleteAfter = false;
            // Same zip handling as ReadVariants: the archive is extracted and the temporary file
            // is removed in the finally block.
            if (CompressionUtils.IsZipFile(vcfPath))
            {
                vcfPath = CompressionUtils.ExtractZipToTemp(vcfPath);
                deleteAfter = true;
            }
            try
            {
                bool isStreamReader;
                using (var sr = OpenVcfReader(vcfPath, out isStreamReader))
                {
                    // Only header lines are read; the data lines are never parsed.
                    result = ReadVcfSamples(sr);
                }
            }
            finally
            {
                if (deleteAfter && File.Exists(vcfPath))
                {
                    try { File.Delete(vcfPath); } catch { /* ignore */ }
                }
            }
            return result;
        }
        /// <summary>
        /// Read the variants of the given samples (all samples when none match) keyed by sample name and rsid.
        /// </summary>
        public Dictionary<string, Dictionary<string, Record>> ReadVariantMap(string vcfPath, IList<string> sampleNames)
        {
            // Keys are sample names as spelled in the file header. Each selected sample gets an
            // entry before any line is read, so it appears even with no records.
            var result = new Dictionary<string, Dictionary<string, Record>>();
            bool deleteAfter = false;
            if (CompressionUtils.IsZipFile(vcfPath))
            {
                vcfPath = CompressionUtils.ExtractZipToTemp(vcfPath);
                deleteAfter = true;
            }
            try
            {
                bool isStreamReader;
                using (var sr = OpenVcfReader(vcfPath, out isStreamReader))
                {
                    var samples = ReadVcfSamples(sr);
                    var sampleIndices = new HashSet<int>();
                    if (sampleNames != null && sampleNames.Count > 0)
                    {
                        // Requested names match header names case-insensitively and several may be
                        // given; names absent from the header are ignored.
                        var wantedSamples = new HashSet<string>(sampleNames, StringComparer.OrdinalIgnoreCase);
                        for (int i = 0; i < samples.Count; i++)
                        {
                            if (wantedSamples.Contains(samples[i]))
                            {
                                sampleIndices.Add(i);
                                // A name repeated in the header maps to one shared dictionary, so
                                // records from both columns land in it and the first record per ID
                                // wins.
                                if (!result.ContainsKey(samples[i]))
                                {
                                    result[samples[i]] = new Dictionary<string, Record>();
                                }
                            }
                        }
                    }
                    // Null, empty or wholly unmatched sampleNames select every column.
                    if (sampleIndices.Count == 0)
                    {
                        for (int i = 0; i < samples.Count; i++)
                        {
                            sampleIndices.Add(i);
                            if (!result.ContainsKey(samples[i]))
                            {
                                result[samples[i]] = new Dictionary<string, Record>();
                            }
                        }
                    }
                    var positionScratch = new int[9];
                    var endScratch = new int[9];
                    string line;
                    // Unlike ReadVariants there is no ID whitelist and no single-column fast path;
                    // each line's columns are walked in order.
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.Length == 0 || line[0] == '#' || line.Length < 10)
                        {
                            continue;
                        }
                        if (!TryGetTabSeparatedFieldOffsets(line.AsSpan(), positionScratch, endScratch))
                        {
                            continue;
                        }
                        int idLength = endScratch[2] - positionScratch[2];
                        // handle 'id == "."'
                        if (idLength == 1 && line[positionScratch[2]] == '.')
                        {
                            continue;
                        }
                        string idStr = line.Substring(positionScratch[2], idLength);
                        // Records are keyed by the uppercased ID, so IDs differing only in case
                        // collide and the first one is kept; Rsid keeps the original spelling.
                        string rsid = idStr.ToUpperInvariant();
                        // ref and alt must be single chars
                        if (endScratch[3] - positionScratch[3] != 1)
                        {
                            continue;
                        }
                        char refChar = NormalizeAllele(line[positionScratch[3]]);
                        if (endScratch[4] - positionScratch[4] != 1)
                        {
                            continue;
                        }
                        char altChar = NormalizeAllele(line[positionScratch[4]]);
                        int indexFormat = GetGenotypeFieldIndex(line.Substring(positionScratch[8], endScratch[8] - positionScratch[8]));
                        if (indexFormat < 0)
                        {
                            continue;
                        }
                        int sampleIndexCur = endScratch[8] + 1;
                        int lineEnd = line.Length;
                        int currentSampleIdx = 0;
                        int tokenStart = sampleIndexCur;
                        for (int i = sampleIndexCur; i <= lineEnd; i++)
                        {
                            if (i != lineEnd && line[i] != '\t')
                            {
                                continue;
                            }
                            // Unselected columns are skipped but still counted, so later columns
                            // keep the right index.
                            if (sampleIndices.Contains(currentSampleIdx)
                                && TryGetFormatMember(line, tokenStart, i, indexFormat, out var formatValueStart, out var formatValueLength)
                                && formatValueLength > 0
                                && TryGetAllele(line, formatValueStart, formatValueLength, refChar, altChar, out var genotype)
                                && genotype != StringTable.GetString303())
                            {
                                var snpDataValue = new Record();
                                snpDataValue.Rsid = idStr;
                                // Chromosome and position are extracted for each stored record
                                // rather than once per line.
                                snpDataValue.Chromosome = NormalizeChrom(line.Substring(positionScratch[0], endScratch[0] - positionScratch[0]));
                                snpDataValue.Position = line.Substring(positionScratch[1], endScratch[1] - positionScratch[1]);
                                snpDataValue.Genotype = genotype;
                                // currentSampleIdx indexes samples directly because samples is the
                                // full header list in this method.
                                var targetSampleName = samples[currentSampleIdx];
                                if (!result[targetSampleName].ContainsKey(rsid))
                                {
                                    result[targetSampleName].Add(rsid, snpDataValue);
                                }
                            }
                            currentSampleIdx++;
                            tokenStart = i + 1;
                            // Stops after the last header column, so extra tab-separated values
                            // beyond the header's columns are not read.
                            if (currentSampleIdx > samples.Count - 1)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                if (deleteAfter && File.Exists(vcfPath))
                {
                    try { File.Delete(vcfPath); } catch { /* ignore */ }
                }
            }
            return result;
        }
        /// <summary>
        /// Parse the VCF #CHROM header line and extract sample names (columns 10+).
        /// Reads lines until a non-# line or #CHROM is found.
        /// </summary>
        private static List<string> ReadVcfSamples(StreamReader reader)
        {
            string line;
            var samples = new List<string>();
            while ((line = reader.ReadLine()) != null)
            {
                // Any line without the StringTable header prefix ends the scan. That line has
                // already been read, so the caller's data loop resumes after it.
                if (!line.StartsWith(StringTable.GetString7()))
                {
                    break;
                }
                // On the column-header line, fields from index 9 on are sample names, since the
                // first nine are the fixed VCF columns.
                if (line.StartsWith(StringTable.GetString301()))
                {
                    var cols = line.Split('\t');
                    // A header with no sample columns yields an empty list.
                    if (cols.Length <= 9)
                    {
                        break;
                    }
                    for (int i = 9; i < cols.Length; i++)
                    {
                        samples.Add(cols[i]);
                    }
                    break;
                }
            }
            return samples;
        }

        /// <summary>
        /// Tries to get the start and end offsets of the first 9 tab separated fields
        /// </summary>
        /// <param name="line">line to get the offsets</param>
        /// <param name="offsets">9 size buffer where the field starts are listed</param>
        /// <param name="ends">9 size buffer where the field ends (exclusive) are listed</param>
        private static bool TryGetTabSeparatedFieldOffsets(ReadOnlySpan<char> line, Span<int> offsets, Span<int> ends)
        {
            int lineLength = line.Length;
            int currentFieldIndex = 0;
            int currentFieldStart = 0;
            // Each tab closes the current field. For 1\t100\trs1\tA\tG\t.\tPASS\t.\tGT\t0/1, the
            // ninth tab, after GT, returns at once with field 8 spanning GT.
            for (int lineIter = 0; lineIter < lineLength; lineIter++)
            {
                if (line[lineIter] != '\t')
                {
                    continue;
                }
                offsets[currentFieldIndex] = currentFieldStart;
                ends[currentFieldIndex] = lineIter;
                currentFieldIndex += 1;
                if (currentFieldIndex == 9)
                {
                    return true;
                }
                currentFieldStart = lineIter + 1;
            }
            // handle last value found
            if (currentFieldIndex == 8)
            {
                // With exactly eight tabs the ninth field runs to the end of the line, so a line
                // whose FORMAT column is last still succeeds; fewer tabs leave fields unset and
                // return false.
                offsets[8] = currentFieldStart;
                ends[8] = lineLength;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Array-based form with the same results as the span overload. It first counts every tab
        /// and fails when there are fewer than eight, then records field bounds up to the ninth
        /// field.
        /// </summary>
        private static bool TryGetTabSeparatedFieldOffsets(string line, int[] offsets, int[] ends)
        {
            int lineLength = line.Length;
            int currentFieldIndex = 0;
            int currentFieldStart = 0;
            // count tabs first: lines with fewer than 8 tabs can never yield 9 fields
            int tabCount = 0;
            for (int lineIter = 0; lineIter < lineLength; lineIter++)
            {
                if (line[lineIter] == '\t')
                {
                    tabCount += 1;
                }
            }
            if (tabCount < 8)
            {
                return false;
            }
            for (int lineIter = 0; lineIter < lineLength; lineIter++)
            {
                if (line[lineIter] != '\t' || currentFieldIndex >= 9)
                {
                    continue;
                }
                offsets[currentFieldIndex] = currentFieldStart;
                ends[currentFieldIndex] = lineIter;
                currentFieldIndex += 1;
                currentFieldStart = lineIter + 1;
                if (currentFieldIndex == 9)
                {
                    return true;
                }
            }
            // handle last value found
            if (currentFieldIndex == 8)
            {
                offsets[8] = currentFieldStart;
                ends[8] = lineLength;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the zero-based position of the GT key in a colon-separated FORMAT string, or -1
        /// when absent. GT:AD:DP hits the fast path and returns 0, and AD:DP:GT returns 2 when the
        /// end of the string closes the last key. GTX:AD returns -1 because a key must be exactly
        /// two characters.
        /// </summary>
        private static int GetGenotypeFieldIndex(string str)
        {
            int strLength = str.Length;
            if (strLength >= 2 && str[0] == 'G' && str[1] == 'T' && (strLength == 2 || str[2] == ':'))
            {
                return 0;
            }
            int colonCount = 0;
            int currentElementStart = 0;
            // need to iterate the whole part up thru the end in case colon not found at end
            for (int lineIter = 0; lineIter <= strLength; lineIter++)
            {
                // if colon or at end
                if (lineIter != strLength && str[lineIter] != ':')
                {
                    continue;
                }
                if (lineIter - currentElementStart == 2
                    && str[currentElementStart] == 'G'
                    && str[currentElementStart + 1] == 'T')
                {
                    return colonCount;
                }
                colonCount += 1;
                currentElementStart = lineIter + 1;
            }
            return -1;
        }
        /// <summary>
        /// Finds tab-separated member number memberIdx between startIdx and endIdx, giving its
        /// start and exclusive end; endIdx acts as a closing tab. For 0/1\t1/1 from 0 to 7,
        /// memberIdx 1 gives start 4 and end 7. With fewer members it returns false and -1 offsets.
        /// </summary>
        private static bool TryGetFormatMemberRange(string str, int startIdx, int endIdx, int memberIdx, out int outStart, out int outEnd)
        {
            int currentMemberIndex = 0;
            int currentMemberStart = startIdx;
            // iterate as follows: "AAA\tBBB\tCCC".IndexOf('\t', 0)
            // need to iterate the whole part up thru endIndex in case tab not found
            for (int lineIter = startIdx; lineIter <= endIdx; lineIter++)
            {
                // if tab or at end
                if (lineIter != endIdx && str[lineIter] != '\t')
                {
                    continue;
                }
                if (currentMemberIndex == memberIdx)
                {
                    outStart = currentMemberStart;
                    outEnd = lineIter;
                    return true;
                }
                currentMemberIndex += 1;
                currentMemberStart = lineIter + 1;
            }
            outStart = outEnd = -1;
            return false;
        }
        /// <summary>
        /// Finds colon-separated value formatIdx inside one sample column bounded by sampleStart
        /// and sampleEnd; outEnd receives the value's length, not its end. For 0/1:12,3, formatIdx
        /// 0 gives the column start and length 3, and formatIdx 1 gives start plus 4 and length 4.
        /// Too few values returns false with zeros.
        /// </summary>
        private static bool TryGetFormatMember(string str, int sampleStart, int sampleEnd, int formatIdx, out int outStart, out int outEnd)
        {
            if (formatIdx == 0)
            {
                // asked for idx of 0
                // starts at the beginning
                int end = sampleStart;
                for (; end < sampleEnd; end++)
                {
                    if (str[end] == ':')
                    {
                        break;
                    }
                }
                outStart = sampleStart;
                outEnd = end - sampleStart;
                return true;
            }
            int currentValIndex = 0;
            int currentValStart = sampleStart;
            // iterate as follows: "A:B:C".IndexOf(':', 0)
            // need to iterate the whole part up thru sampleEnd in case colon not found
            for (int lineIter = sampleStart; lineIter <= sampleEnd; lineIter++)
            {
                if (lineIter != sampleEnd && str[lineIter] != ':')
                {
                    continue;
                }
                if (currentValIndex == formatIdx)
                {
                    outStart = currentValStart;
                    outEnd = lineIter - currentValStart;
                    return true;
                }
                currentValIndex += 1;
                currentValStart = lineIter + 1;
            }
            outStart = outEnd = 0;
            return false;
        }
        /// <summary>
        /// Converts a GT value into two base letters: allele 0 becomes missingToZero (REF) and 1
        /// becomes missingToOne (ALT). Separators are ignored, so with REF A and ALT G both 0/1 and
        /// 0|1 give AG, and 1|1 gives GG. Any '.' or fewer than two 0/1 digits gives the no-call
        /// value, and other digits are skipped, so 1/2 becomes a no-call. Every path returns true.
        /// </summary>
        private static bool TryGetAllele(string str, int index, int length, char missingToZero, char missingToOne, out string outChar)
        {
            char firstChar = '\0';
            char secondChar = '\0';
            int allelesFound = 0;
            for (int i = 0; i < length; i++)
            {
                char currentChar = str[index + i];
                if (currentChar == '.')
                {
                    outChar = StringTable.GetString303();
                    return true;
                }
                if (currentChar == '0' || currentChar == '1')
                {
                    if (allelesFound == 0)
                    {
                        firstChar = currentChar;
                    }
                    else if (allelesFound == 1)
                    {
                        secondChar = currentChar;
                    }
                    allelesFound += 1;
                    if (allelesFound == 2)
                    {
                        break;
                    }
                }
            }
            if (allelesFound < 2)
            {
                outChar = StringTable.GetString303();
                return true;
            }
            char firstAllele = firstChar switch
            {
                '1' => missingToOne,
                '0' => missingToZero,
                _ => '-'
            };
            char secondAllele = secondChar switch
            {
                '1' => missingToOne,
                '0' => missingToZero,
                _ => '-'
            };
            // Both digits are 0 or 1 here, so this catches a REF or ALT written as '-' and turns
            // the genotype into the no-call value.
            if (firstAllele == '-' || secondAllele == '-')
            {
                outChar = StringTable.GetString303();
                return true;
            }
            outChar = new string(new[] { firstAllele, secondAllele });
            return true;
        }
        /// <summary>
        /// ASCII-only uppercasing: a to z shift by 32 to A to Z; any other character, including '-'
        /// and '*', comes back unchanged.
        /// </summary>
        private static char NormalizeAllele(char allele)
        {
            if (allele is >= 'a' and <= 'z')
            {
                return (char)(allele - 32);
            }
            return allele;
        }
        /// <summary>
        /// Rewrites a few chromosome spellings, compared case-insensitively, to names taken from
        /// StringTable. The last check maps two different inputs to one output, and any other name
        /// is returned as is.
        /// </summary>
        private static string NormalizeChrom(string chromosome)
        {
            if (chromosome.Equals(StringTable.GetString286(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString285();
            }
            if (chromosome.Equals(StringTable.GetString288(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString287();
            }
            if (chromosome.Equals(StringTable.GetString284(), StringComparison.OrdinalIgnoreCase) || chromosome.Equals(StringTable.GetString283(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString282();
            }
            return chromosome;
        }
        /// <summary>
        /// Open a .vcf or .vcf.gz file for reading.
        /// </summary>
        /// <param name="vcfPath">local file path to .vcf or .vcf.gz</param>
        /// <param name="isStreamReader">always false</param>
        /// <returns>StreamReader over the file (or gzip stream)</returns>
        private static StreamReader OpenVcfReader(string vcfPath, out bool isStreamReader)
        {
            isStreamReader = false;
            // Gzip is chosen by a content check or by a file-name suffix, so a file with that
            // suffix is opened through the gzip stream even if its content is plain.
            if (CompressionUtils.IsGzipFile(vcfPath) || vcfPath.EndsWith(StringTable.GetString226(), StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // Only failures raised while these objects are created get wrapped with the
                    // path in the message; errors during later reads propagate unwrapped.
                    var fileStream = new FileStream(vcfPath!, FileMode.Open, FileAccess.Read);
                    var gzipStream = new GZipInputStream(fileStream);
                    return new StreamReader(gzipStream, System.Text.Encoding.UTF8, true, 65536);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(StringTable.GetString305() + vcfPath + StringTable.GetString306() + ex.Message, ex);
                }
            }
            // Plain files are opened with FileShare.Read so other readers can open them meanwhile;
            // disposing the StreamReader in the caller's using block also closes the FileStream.
            return new StreamReader(new FileStream(vcfPath!, FileMode.Open, FileAccess.Read, FileShare.Read, 65536), System.Text.Encoding.UTF8, true, 65536);
        }
    }
}
