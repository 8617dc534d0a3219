/*
 * Loads gzip-compressed, tab-separated genetic map resources into static per-chromosome
 * dictionaries, then measures a segment as the difference of map values at its two ends.
 * LoadReference must run before CalculateCentimorgans, which reads ChromoMap and ChromoIndex
 * without checks. Each end of a segment is snapped to the nearest loaded position using
 * FindNearest over that chromosome's position set.
 */
using SymeVel.Genome.Common.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SymeVel.Genome.Common
{
    public class GenomeCompareUtil
    {
        /// <summary>
        /// Used both as the run-once flag for LoadReference and as the working dictionary of the
        /// chromosome being read; after loading it refers to chromosome 22's map.
        /// </summary>
        public static Dictionary<int, double[]> GenomeMapping = new Dictionary<int, double[]>();
        /// <summary>
        /// Keyed by chromosome number 1–22; each inner dictionary maps a base-pair position to its
        /// value array.
        /// </summary>
        public static Dictionary<int, Dictionary<int, double[]>> ChromoMap = new Dictionary<int, Dictionary<int, double[]>>();
        /// <summary>
        /// Same positions as the matching ChromoMap keys, kept as a set for nearest-position
        /// searches.
        /// </summary>
        public static Dictionary<int, HashSet<int>> ChromoIndex = new Dictionary<int, HashSet<int>>();

        public static void LoadReference()
        {
            byte[][] resourceByteArrays = new byte[][] {
                Resources.geneticmap_1_txt, Resources.geneticmap_2_txt, Resources.geneticmap_3_txt, Resources.geneticmap_4_txt,
                Resources.geneticmap_5_txt, Resources.geneticmap_6_txt, Resources.geneticmap_7_txt, Resources.geneticmap_8_txt,
                Resources.geneticmap_9_txt, Resources.geneticmap_10_txt, Resources.geneticmap_11_txt, Resources.geneticmap_12_txt,
                Resources.geneticmap_13_txt, Resources.geneticmap_14_txt, Resources.geneticmap_15_txt, Resources.geneticmap_16_txt,
                Resources.geneticmap_17_txt, Resources.geneticmap_18_txt, Resources.geneticmap_19_txt, Resources.geneticmap_20_txt,
                Resources.geneticmap_21_txt, Resources.geneticmap_22_txt, Resources.geneticmap_X_txt
            };

            string line = null;
            string[] components = null;

            // Loading Map data
            if (GenomeMapping.Count == 0)
            {
                CultureInfo cul = new CultureInfo("en-US");

                // Only resources 0–21 are read, so the X map in the array is not loaded and
                // ChromoMap has no key 23.
                for (Int32 j = 1; j <= 22; j++)
                {
                    GenomeMapping = new Dictionary<int, double[]>();
                    HashSet<int> positionCollection = new HashSet<int>();
                    StringReader tsvFile = new StringReader(Encoding.UTF8.GetString(ZipCommon.Unzip(resourceByteArrays[j-1])));
                    // Discards the header row.
                    tsvFile.ReadLine();

                    while ((line = tsvFile.ReadLine()) != null)
                    {
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            components = line.Split('\t');
                            // Column 1 is the position; a non-numeric value makes Convert.ToInt32
                            // throw and stops the load.
                            Int32 bpLocation = Convert.ToInt32(components[1]);

                            // A repeated position keeps its first row and skips the later ones.
                            if (!GenomeMapping.ContainsKey(bpLocation))
                            {
                                GenomeMapping.Add(bpLocation, new double[1]);                                
                                double rate = -1;
                                // Parsed with en-US rules so that a decimal point is read the same
                                // on any machine; if parsing fails, TryParse sets rate to 0.
                                double.TryParse(components[2], NumberStyles.Any, cul, out rate);
                                GenomeMapping[bpLocation][0] = rate;
                                positionCollection.Add(bpLocation);
                            }
                        }
                    }
                    tsvFile.Close();

                    ChromoMap.Add(j, GenomeMapping);
                    ChromoIndex.Add(j, positionCollection);
                }
            }
        }
        
        /// <summary>
        /// Example: if start snaps to 1000 with value 0.5 and end snaps to 5000 with value 2.0, the
        /// result is 1.5. Throws if chr has not been loaded.
        /// </summary>
        public static double CalculateCentimorgans(int chr, int start, int end, char sex1, char sex2)
        {
            int cmStart = GetCentimorgans(chr, start);
            int cmEnd = GetCentimorgans(chr, end);

            if (cmStart == -1 || cmEnd == -1)
                return 0;

            Dictionary<int, double[]> chrMap = ChromoMap[chr];

            double[] startSegment = chrMap[cmStart];
            double[] endSegment = chrMap[cmEnd];

            // Sex-specific values would sit at index 1 (F) and index 2 (M), but LoadReference
            // stores one-element arrays, so loaded data always reaches the index-0 branch.
            if (sex1 == 'F' && sex2 == 'F' && startSegment.Length > 1 && endSegment.Length > 1 && endSegment[1] != -1 && startSegment[1] != -1)
            {
                return endSegment[1] - startSegment[1];
            }
            else if (sex1 == 'M' && sex2 == 'M' && startSegment.Length > 2 && endSegment.Length > 2 && endSegment[2] != -1 && startSegment[2] != -1)
            {
                return endSegment[2] - startSegment[2];
            }
            else
            {
                return endSegment[0] - startSegment[0];
            }
        }

        /// <summary>
        /// Returns a map position, not a map value: start itself if it is a key, otherwise the
        /// nearest loaded position.
        /// </summary>
        private static int GetCentimorgans(int chr, int start)
        {
            Dictionary<int, double[]> chrMap = ChromoMap[chr];
            HashSet<int> chrIndex = ChromoIndex[chr];

            if (chrMap.ContainsKey(start))
                return start;

            return FindNearest(start, chrIndex);
        }


        /// <summary>
        /// Picks the closest value on each side of the target, treating 0 as "none found". Example:
        /// target 150 in {100, 220} gives 100 (50 &lt; 70); in {100, 200} the tie goes to 200.
        /// </summary>
        public static int FindNearest(int targetNumber, IEnumerable<int> collection)
        {
            var sortedCollection = collection.ToArray();

            // Special case: targetNumber is present in collection
            if (sortedCollection.Any(ab => ab == targetNumber))
                return sortedCollection.FirstOrDefault(i => i == targetNumber);

            int max = 0;
            int min = 0;

            if (sortedCollection.Any(ab => ab > targetNumber))
            {
                max = sortedCollection.Where(i => i > targetNumber).Min();
            }


            if (sortedCollection.Any(ab => ab < targetNumber))
            {
                min = sortedCollection.Where(i => i < targetNumber).Max();
            }

            if (min == 0)
                return max;

            if (max == 0)
                return min;

            if (targetNumber - min < max - targetNumber)
                return min;
            else
                return max;
        }

    }
}
