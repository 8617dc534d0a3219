/*
 * Turns a header and records into delimited text. Save opens the output and calls WriteHeader,
 * which stores the header in currentModel and writes the version line, meta lines and column line.
 * FormatRecord then renders each record against currentModel, so it relies on WriteHeader having
 * run. Each line is built by the helpers from fixed columns, alternates, quality, filter, sorted
 * annotations and per-sample columns. Filters, annotation keys and format keys missing from the
 * header go to BadlyFormattedLocus, which throws unless the Secondary option was set. The Primary
 * option drops genotypes from records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using App.Strings;
using Definitions;
using Index;

namespace Genealogy {

    /// <summary>
    /// Writes records and their header as tab-delimited text.
    /// </summary>
    public class ModelWriter {

        private const string DecimalFormat = "%.2f";
        private const string ZeroDecimals = ".00";

        /// <summary>
        /// Set from the Primary option. When true, FormatRecord strips genotypes from each record
        /// and WriteHeader writes a header rebuilt from the original's lines.
        /// </summary>
        protected internal readonly bool compactOutput;
        /// <summary>
        /// Holds the header given to the latest WriteHeader call. FilterColumn, InfoColumn,
        /// SampleColumns and FormatRecord look up definitions and sample names here, so it is null
        /// until WriteHeader runs. It keeps the original header even in compact mode.
        /// </summary>
        protected internal VcfHeader currentModel;
        /// <summary>
        /// Set from the Secondary option. When true, BadlyFormattedLocus returns instead of
        /// throwing, so keys missing from the header are written anyway.
        /// </summary>
        private readonly bool ignoreEnumMisMatch;
        /// <summary>
        /// Opened by Save and closed in its finally block. WriteHeader writes to it directly, and
        /// Save writes each formatted record to it.
        /// </summary>
        private StreamWriter output;

        /// <summary>
        /// Returns the header line.
        /// </summary>
        public static string Header {
            get { return header; }
        }

        /// <summary>
        /// Maps each allele to the text of its position in theRow.Alleles, and maps the no-call
        /// allele to string 34, the same text FormatValue uses for null. For alleles [A, T] the map
        /// is A to "0" and T to "1". A repeated allele keeps its last index, because the indexer
        /// overwrites.
        /// </summary>
        private static IDictionary<Allele, string> Lookup(VcfRecord theRow) {
            IDictionary<Allele, string> lookup = new Dictionary<Allele, string>(theRow.Alleles.Count + 1);
            lookup[Allele.NoCall] = StringTable.GetString34();
            IList<Allele> alleles = theRow.Alleles;
            for (int i = 0; i < alleles.Count; i++) {
                lookup[alleles[i]] = Convert.ToString(i);
            }
            return lookup;
        }

        /// <summary>
        /// Chooses the output by size. A magnitude below 1e-20 returns string 259 as it is.
        /// Otherwise a value below 0.01 uses format 258, 0.01 up to but not including 1 uses 260,
        /// and 1 or more uses 261. Negative values also take the below-0.01 branch, so -5 uses
        /// format 258.
        /// </summary>
        private static string ConvertDoubleToCSVString(double theValue) {
            string format;
            if (theValue < 1d) {
                if (theValue < 0.01) {
                    if (Math.Abs(theValue) >= 1e-20) {
                        format = StringTable.GetString258();
                    } else {
                        return StringTable.GetString259();
                    }
                } else {
                    format = StringTable.GetString260();
                }
            } else {
                format = StringTable.GetString261();
            }
            return string.Format(format, theValue);
        }

        /// <summary>
        /// Converts a value to its text form.
        /// </summary>
        protected static string FormatValue(object obj) {
            // Null becomes string 34, doubles go through ConvertDoubleToCSVString, string
            // sequences are joined with string 49 and anything else uses ToString. A false bool
            // returns null, which FormatRecord and SampleColumns treat as "leave this value out".
            // A plain string is not an IEnumerable<string>, so it falls through to ToString.
            string valStr;
            if (obj == null) {
                valStr = StringTable.GetString34();
            } else if (obj is double) {
                valStr = ConvertDoubleToCSVString((double)obj);
            } else if (obj is bool) {
                // hide false
                valStr = ((bool)obj) ? StringTable.GetString45() : null;
            } else if (obj is IEnumerable<string>) {
                valStr = string.Join(StringTable.GetString49(), (obj as IEnumerable<string>).Select(s => s.ToString()));
            } else {
                valStr = obj.ToString();
            }
            return valStr;
        }

        /// <summary>
        /// Builds the format key list for a row. It starts from the union of every sample's field
        /// keys and adds keys 76, 71, 74 and 70 when any sample has read depth, genotype quality,
        /// likelihoods or a filter. The set is sorted, then key 62 goes first if any sample has a
        /// genotype. With no keys at all the list is just key 62, so the result is never empty.
        /// </summary>
        private static IList<string> FormatKeys(VcfRecord theRow) {
            HashSet<string> keys = new HashSet<string>();
            bool hasGenotype = false;
            bool hasFilter = false;
            bool hasReadDepth = false;
            bool hasGenotypeQuality = false;
            bool hasLikelihoods = false;
            IList<string> sorted;
            foreach (SampleCall sample in theRow.Samples) {
                foreach (string key in sample.Fields.Keys.Select(k => k.ToString())) {
                    keys.Add(key);
                }
                if (sample.HasGenotype) {
                    hasGenotype = true;
                }
                if (sample.HasReadDepth) {
                    hasReadDepth = true;
                }
                if (sample.HasGenotypeQuality) {
                    hasGenotypeQuality = true;
                }
                if (sample.HasLikelihoods) {
                    hasLikelihoods = true;
                }
                if (sample.HasFilter) {
                    hasFilter = true;
                }
            }
            if (hasReadDepth) {
                keys.Add(StringTable.GetString76());
            }
            if (hasGenotypeQuality) {
                keys.Add(StringTable.GetString71());
            }
            if (hasLikelihoods) {
                keys.Add(StringTable.GetString74());
            }
            if (hasFilter) {
                keys.Add(StringTable.GetString70());
            }
            sorted = CollectionHelper.Sorted<string>(new List<string>(keys));
            if (hasGenotype) {
                IList<string> withGenotype = new List<string>(sorted.Count + 1);
                withGenotype.Add(StringTable.GetString62());
                foreach (string key in sorted) {
                    withGenotype.Add(key);
                }
                sorted = withGenotype;
            }
            if (sorted.Count == 0) {
                return new List<string> { StringTable.GetString62() };
            }
            return sorted;
        }

        /// <summary>
        /// Counts exact matches of theChar. AllCommas calls it twice and sums the counts to test a
        /// whole value.
        /// </summary>
        private static int CountChar(char theChar, string theVal) {
            int count = 0;
            for (int i = 0; i < theVal.Length; i++) {
                count += theVal[i] == theChar ? 1 : 0;
            }
            return count;
        }

        /// <summary>
        /// Overwrites theOutFile using the encoding named by string 262. The header is written
        /// first so that currentModel is set, then one formatted line is written per row. The
        /// writer is closed even when a row throws.
        /// </summary>
        public void Save(string theOutFile, IEnumerable<VcfRecord> theRows, VcfHeader theMap) {
            Encoding encoding = Encoding.GetEncoding(encodingName);
            output = new StreamWriter(theOutFile, false, encoding);
            try {
                // Header
                this.WriteHeader(theMap);
                // Each row
                foreach (VcfRecord row in theRows) {
                    output.Write(this.FormatRecord(row));
                }
            } finally {
                // Close, also when a row throws
                output.Close();
            }
        }

        private readonly string encodingName = StringTable.GetString262();
        /// <summary>
        /// Searched by key in SampleColumns. A key that has a strategy here is written from that
        /// strategy's index array instead of from the sample's own field.
        /// </summary>
        private StrategyMap splitFields = new StrategyMap();

        /// <summary>
        /// Primary and Secondary are independent flags. None turns both off, which gives full
        /// output that throws on undefined keys.
        /// </summary>
        public ModelWriter(ModelWriterOptions options = ModelWriterOptions.None) {
            compactOutput = options.HasFlag(ModelWriterOptions.Primary);
            ignoreEnumMisMatch = options.HasFlag(ModelWriterOptions.Secondary);
        }

        /// <summary>
        /// Returns one record as a line of text, including the end of line.
        /// </summary>
        protected string FormatRecord(VcfRecord theRow) {

            // Compact mode rebuilds the record without genotypes before anything is formatted, so
            // every later step sees the reduced record.
            if (compactOutput) {
                theRow = new VcfRecordBuilder(theRow).DropGenotypes().Build();
            }

            try {
                IDictionary<Allele, string> lookup = Lookup(theRow);
                StringBuilder theCSVString = new StringBuilder();

                // The fixed columns.
                theCSVString.Append(string.Join(StringTable.GetString38(), new string[] { theRow.Chromosome, theRow.Position.ToString(), theRow.Id, theRow.Reference.Bases }));

                // Alternate columns.
                if (theRow.HasAlternates) {
                    // The first alternate is written alone and each later one is preceded by
                    // string 49, so all alternates share one column. A row with no alternates gets
                    // string 34 instead.
                    theCSVString.Append(StringTable.GetString38());
                    string valStr = theRow.Alternate(0).Bases;
                    theCSVString.Append(valStr);
                    for (int i = 1; i < theRow.Alternates.Count; i++) {
                        valStr = theRow.Alternate(i).Bases;
                        theCSVString.Append(StringTable.GetString49());
                        theCSVString.Append(valStr);
                    }
                } else {
                    theCSVString.Append(StringTable.GetString38());
                    theCSVString.Append(StringTable.GetString34());
                }

                // Quality column.
                theCSVString.Append(StringTable.GetString38());
                // A missing quality is written as string 34. Otherwise FormatQuality formats the
                // value and trims a trailing string 266.
                if (!theRow.HasQuality) {
                    theCSVString.Append(StringTable.GetString34());
                } else {
                    theCSVString.Append(this.FormatQuality(theRow.Quality));
                }

                // Filter column.
                theCSVString.Append(StringTable.GetString38());
                // A separator is appended after the filter text here, so InfoColumn's output needs
                // no leading separator of its own.
                string strTab = this.FilterColumn(theRow);
                theCSVString.Append(strTab);
                theCSVString.Append(StringTable.GetString38());

                // Annotation column.
                IDictionary<string, string> annotations = new SortedDictionary<string, string>();
                // Annotations are re-keyed into a SortedDictionary, so they come out in key order
                // whatever order GetInfo returns. Each key is checked against the header first. A
                // value whose FormatValue text is null, such as false, is left out entirely.
                foreach (KeyValuePair<string, object> pair in theRow.GetInfo()) {
                    string id = pair.Key;
                    if (!currentModel.HasInfoDefinition(id)) {
                        BadlyFormattedLocus(theRow, id, StringTable.GetString211());
                    }

                    string annoStr = FormatValue(pair.Value);
                    // Skip null values
                    if (annoStr != null) {
                        annotations[id] = annoStr;
                    }
                }
                theCSVString.Append(this.InfoColumn(annotations));

                // Sample columns.
                SampleCallList samples = theRow.Samples;
                // Samples still held as raw text are copied after a single separator, with no key
                // checks and no per-field formatting.
                if (samples.IsUnparsed && ((SampleText)samples).Unparsed != null) {
                    theCSVString.Append(StringTable.GetString38());
                    theCSVString.Append(((SampleText)samples).Unparsed.ToString());
                } else {
                    // Every format key must be defined in the header. The format column is the
                    // keys joined by string 78, and SampleColumns then adds one column per header
                    // sample in the same key order.
                    IList<string> indices = FormatKeys(theRow);
                    // Under a header without samples the row ends at its annotation column.
                    if (currentModel.HasSamples && indices.Count > 0) {
                        string formatColumn;
                        foreach (string varLabel in indices) {
                            if (!currentModel.HasFormatDefinition(varLabel)) {
                                BadlyFormattedLocus(theRow, varLabel, StringTable.GetString14());
                            }
                        }
                        formatColumn = string.Join(StringTable.GetString78(), indices);
                        theCSVString.Append(StringTable.GetString38());
                        theCSVString.Append(formatColumn);
                        theCSVString.Append(this.SampleColumns(theRow, lookup, indices));
                    }
                }

                // Every record line ends with string 263, the same terminator that WriteHeader
                // puts after each header line.
                theCSVString.Append(StringTable.GetString263());
                return theCSVString.ToString();
            } catch (IOException e) {
                // Only IOException is wrapped, with the record's text added to the message. Other
                // exceptions pass through unchanged.
                throw new Exception(StringTable.GetString264() + theRow.ToString() + StringTable.GetString263(), e);
            }
        }

        /// <summary>
        /// The unmodified header is stored in currentModel before the compact rebuild, so record
        /// checks still use the original definitions and sample names.
        /// </summary>
        private void WriteHeader(VcfHeader theMap) {
            currentModel = theMap;
            theMap = compactOutput ? new VcfHeader(theMap.Lines) : theMap;
            try {
                // The version line from the static header field is written first. Each meta line
                // that FormatVersion does not report as reserved follows it, prefixed with string
                // 4 just as the version line is.
                output.Write(header + StringTable.GetString263());

                // Meta lines
                foreach (VcfHeaderLine rowHeader in theMap.Lines) {
                    if (!FormatVersion.IsReserved(rowHeader.Id)) {
                        output.Write(StringTable.GetString4());
                        output.Write(rowHeader.ToString());
                        output.Write(StringTable.GetString263());
                    }
                }

                // Column headers
                output.Write(StringTable.GetString7());
                bool isFirst = true;
                // Column names are joined with string 38 after the string 7 prefix. The isFirst
                // flag stops a separator from being written before the first name.
                foreach (string matrixHeader in VcfHeader.ColumnNames) {
                    if (isFirst) {
                        isFirst = false;
                    } else {
                        output.Write(StringTable.GetString38());
                    }

                    output.Write(matrixHeader.ToString());
                }

                // When the header has samples, a column named by string 14 follows, then one
                // column per sample in SampleNames order. SampleColumns uses the same order.
                if (theMap.HasSamples) {
                    output.Write(StringTable.GetString38());
                    output.Write(StringTable.GetString14());
                    foreach (string sampleName in theMap.SampleNames) {
                        output.Write(StringTable.GetString38());
                        output.Write(sampleName);
                    }
                }

                output.Write(StringTable.GetString263());
            } catch (IOException e) {
                throw new Exception(StringTable.GetString265(), e);
            }
        }

        /// <summary>
        /// Each filter is checked against the header, then all filters are sorted and joined with
        /// string 121. A row with no filters gives string 122 if it passed and string 34 otherwise.
        /// </summary>
        private string FilterColumn(VcfRecord theRow) {
            if (theRow.HasFilters) {
                foreach (string filter in theRow.Filters) {
                    if (!currentModel.IsFilter(filter)) {
                        BadlyFormattedLocus(theRow, filter, StringTable.GetString210());
                    }
                }
                return string.Join(StringTable.GetString121(), CollectionHelper.Sorted<string>(theRow.Filters.ToList()).ToArray());
            }
            if (theRow.IsPassed) {
                return StringTable.GetString122();
            }
            return StringTable.GetString34();
        }

        /// <summary>
        /// Uses string 261, the same format ConvertDoubleToCSVString uses for values of 1 or more,
        /// and then removes one trailing string 266 if there is one.
        /// </summary>
        private string FormatQuality(double theValue) {
            string valStr = string.Format(StringTable.GetString261(), theValue);
            if (valStr.EndsWith(StringTable.GetString266())) {
                valStr = valStr.Substring(0, valStr.Length - StringTable.GetString266().Length);
            }
            return valStr;
        }

        /// <summary>
        /// Joins the sorted annotations with string 121, and an empty set gives string 34. A key is
        /// written bare when its value equals string 45, the text FormatValue gives for true, or
        /// when its definition has type Item4 with Number 0. Otherwise string 24 and the value
        /// follow the key. A key that has no definition still gets its value.
        /// </summary>
        private string InfoColumn(IDictionary<string, string> annotations) {
            if (annotations.Count == 0) {
                return StringTable.GetString34();
            }
            bool first = true;
            string annoTab = StringTable.GetString45();
            foreach (KeyValuePair<string, string> pair in annotations) {
                if (first) {
                    first = false;
                } else {
                    annoTab += StringTable.GetString121();
                }
                string id = pair.Key;
                annoTab += id;
                if (!pair.Value.Equals(StringTable.GetString45())) {
                    InfoDefinition definition = currentModel.GetInfoDefinition(id);
                    if (definition == null || definition.Type != FieldType.Item4 || definition.Number != 0) {
                        annoTab += StringTable.GetString24();
                        annoTab += pair.Value;
                    }
                }
            }
            return annoTab;
        }

        /// <summary>
        /// Writes one column per header sample, each starting with string 38. A sample missing from
        /// the row gets a placeholder call from SampleCallFactory, built with the row's ploidy, so
        /// every header sample gets a column. The genotype goes straight into the column text,
        /// while the other keys' texts are collected in values, trimmed and then appended.
        /// </summary>
        private string SampleColumns(VcfRecord theRow, IDictionary<Allele, string> lookup, IList<string> indices) {
            StringBuilder alleleTab = new StringBuilder();
            int ploidy = theRow.Ploidy(2);
            foreach (string sampleName in currentModel.SampleNames) {
                alleleTab.Append(StringTable.GetString38());
                SampleCall sample = theRow.Sample(sampleName);
                if (sample == null) {
                    sample = SampleCallFactory.CreateMissing(sampleName, ploidy);
                }
                IList<string> values = new List<string>(indices.Count);
                foreach (string key in indices) {
                    // Every sample must have a genotype for this key, placeholders included. Its
                    // alleles become indices through the lookup and are joined with string 118
                    // when phased or string 117 when unphased.
                    if (key.Equals(StringTable.GetString62())) {
                        if (!sample.HasGenotype) {
                            throw new Exception(StringTable.GetString267());
                        }
                        alleleTab.Append(this.ToString(sample.Allele(0), lookup));
                        for (int i = 1; i < sample.Ploidy; i++) {
                            alleleTab.Append(sample.IsPhased ? StringTable.GetString118() : StringTable.GetString117());
                            alleleTab.Append(this.ToString(sample.Allele(i), lookup));
                        }
                    } else {
                        string alleleString;
                        if (key.Equals(StringTable.GetString70())) {
                            // A sample's own filter is written as it is. A sample without a filter
                            // gets string 122.
                            alleleString = sample.HasFilter ? sample.Filter : StringTable.GetString122();
                        } else {
                            StrategyMap.IndexStrategy splitField = splitFields.Find(key);
                            if (splitField != null) {
                                // A null index array means missing and gives string 34. A single
                                // index gives just that number, and more indices are joined with
                                // string 49, so [0, 2] gives 0, then string 49, then 2.
                                int[] snpAlleles = splitField.GetIndices(sample);
                                if (snpAlleles == null) {
                                    alleleString = StringTable.GetString34();
                                } else if (snpAlleles.Length == 1) {
                                    alleleString = Convert.ToString(snpAlleles[0]);
                                } else {
                                    StringBuilder snpAlleleTab = new StringBuilder();
                                    snpAlleleTab.Append(snpAlleles[0]);
                                    for (int j = 1; j < snpAlleles.Length; j++) {
                                        snpAlleleTab.Append(StringTable.GetString49());
                                        snpAlleleTab.Append(snpAlleles[j]);
                                    }
                                    alleleString = snpAlleleTab.ToString();
                                }
                            } else {
                                // A missing field starts as string 34. If the header's definition
                                // counts more than one value for this row, that value is widened
                                // to count copies joined with string 49, so a count of 3 gives
                                // three string 34s with two separators between them.
                                object alleleValue = sample.HasField(key) ? sample.Field(key) : StringTable.GetString34();
                                FormatDefinition column = currentModel.GetFormatDefinition(key);
                                if (column != null) {
                                    int count = column.Count(theRow);
                                    if (count > 1 && alleleValue.Equals(StringTable.GetString34())) {
                                        StringBuilder empties = new StringBuilder(StringTable.GetString34());
                                        for (int q = 1; q < count; q++) {
                                            empties.Append(StringTable.GetString49());
                                            empties.Append(StringTable.GetString34());
                                        }
                                        alleleValue = empties.ToString();
                                    }
                                }
                                alleleString = FormatValue(alleleValue);
                            }
                        }
                        // Null text, such as a false bool's, is dropped from the column and not
                        // written as an empty value.
                        if (alleleString != null) {
                            values.Add(alleleString);
                        }
                    }
                }

                // Trims from the end while a value consists only of the first character of string
                // 34 and commas, so trailing missing values are not written. An empty string also
                // passes the test and is dropped. The scan stops at the first value with any other
                // content, so missing values in the middle are kept.
                for (int k = values.Count - 1; k >= 0; k--) {
                    if (!this.AllCommas(values[k])) {
                        break;
                    }
                    values.RemoveAt(k);
                }

                for (int k = 0; k < values.Count; k++) {
                    // String 78 goes before every value except the first. It also goes before the
                    // first value when the keys include the genotype key, because the genotype
                    // text is already in the column.
                    if (k > 0 || indices.Contains(StringTable.GetString62())) {
                        alleleTab.Append(StringTable.GetString78());
                    }
                    alleleTab.Append(values[k]);
                }
            }
            return alleleTab.ToString();
        }

        /// <summary>
        /// True when every character is either the first character of string 34 or a comma. An
        /// empty value has length 0, so it also counts as true.
        /// </summary>
        private bool AllCommas(string theVal) {
            return CountChar(StringTable.GetString34()[0], theVal) + CountChar(',', theVal) == theVal.Length;
        }

        /// <summary>
        /// A no-call allele prints as string 34 without using the lookup. Any other allele that is
        /// not among the row's alleles throws an exception.
        /// </summary>
        private string ToString(Allele theAllele, IDictionary<Allele, string> theLookupTable) {
            if (theAllele.IsNoCall) {
                return StringTable.GetString34();
            }
            string allele;
            if (!theLookupTable.TryGetValue(theAllele, out allele) || allele == null) {
                throw new Exception(StringTable.GetString176() + (theAllele == null ? null : theAllele.ToString()) + StringTable.GetString268());
            }
            return allele;
        }

        /// <summary>
        /// The exception message names the value, the category passed as theMethod, and the row's
        /// chromosome and position joined by string 78.
        /// </summary>
        private void BadlyFormattedLocus(VcfRecord theRow, string theVal, string theMethod) {
            if (!ignoreEnumMisMatch) {
                throw new Exception(StringTable.GetString269() + theVal + StringTable.GetString270() + theMethod + StringTable.GetString100() + theRow.Chromosome + StringTable.GetString78() + theRow.Position.ToString() + StringTable.GetString271());
            }
        }

        /// <summary>
        /// Built once from string 4, the current version's key, string 24 and the current version's
        /// value. WriteHeader writes it as the first line.
        /// </summary>
        private static readonly string header = string.Concat(StringTable.GetString4(), FormatVersion.Current.Key, StringTable.GetString24(), FormatVersion.Current.Value);
    }
}
