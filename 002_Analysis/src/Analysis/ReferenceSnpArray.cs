/*
 * Holds one variant's per-sample genotype codes with a lazily computed minor allele frequency and
 * missing rate, alongside a cache class whose lookups always miss and whose stores are dropped.
 * Sequence keeps the code array it is given and an IndexRecord holding the two allele characters.
 * The first read of either statistic runs one pass that fills both. GenotypeString turns a code
 * back into a two-letter call, or an empty string. Because TryGetGenotype always returns false
 * with a null sequence, callers must build every Sequence themselves.
 */
using System.Collections.Concurrent;
using System.Linq;

namespace Analysis
{
    /// <summary>
    /// 参考文件缓存管理器
    /// </summary>
    public class GenotypeCache
    {
        private const int MaxEntries = 0;
        private readonly ConcurrentDictionary<string, Sequence> _entries;
        private readonly ConcurrentQueue<string> _order;

        public GenotypeCache()
        {
            _entries = new ConcurrentDictionary<string, Sequence>();
            _order = new ConcurrentQueue<string>();
        }

        /// <summary>
        /// Always reports a miss with a null sequence, whatever the path.
        /// </summary>
        public bool TryGetGenotype(string path, out Sequence sequence)
        {
            sequence = null;
            return false;
        }

        public void SetGenotype(string path, Sequence sequence)
        {
            // 参考文件缓存已禁用
        }
    }

    /// <summary>
    /// 单个位点在各样本中的基因型
    /// </summary>
    public class Sequence
    {
        public readonly global::Genealogy.GenotypeCode[] Genotypes;
        /// <summary>
        /// Sentinel for a statistic not yet computed; -10 lies outside the range either ratio can
        /// take, so it cannot collide with a real result.
        /// </summary>
        private const double Unset = -10d;
        private double _minorAlleleFrequency = Unset;
        private double _missingRate = Unset;

        public global::Genealogy.IndexRecord Alleles;

        /// <summary>
        /// 参考文件中的基因频率
        /// </summary>
        public double MinorAlleleFrequency
        {
            get
            {
                // Compute fills both fields at once, so after either property has been read the
                // other is a plain field read.
                if (_minorAlleleFrequency == Unset)
                {
                    Compute();
                }
                return _minorAlleleFrequency;
            }
        }

        /// <summary>
        /// 参考文件中的缺失率
        /// </summary>
        public double MissingRate
        {
            get
            {
                if (_missingRate == Unset)
                {
                    Compute();
                }
                return _missingRate;
            }
        }

        /// <summary>
        /// One pass counts Item3 as 1, Item2 as 0.5 and Item1 as missing, while Item0 adds nothing.
        /// For Item3, Item3, Item2, Item0 the sum is 2.5 over 4 called samples, giving 0.625, which
        /// folds to 0.375 with a missing rate of 0.
        /// </summary>
        private void Compute()
        {
            double alleleSum = 0d;
            double missing = 0d;
            for (int i = 0; i < Genotypes.Length; i++)
            {
                global::Genealogy.GenotypeCode status = Genotypes[i];
                if (status == global::Genealogy.GenotypeCode.Item3)
                {
                    alleleSum += 1.0;
                    continue;
                }
                if (status == global::Genealogy.GenotypeCode.Item2)
                {
                    alleleSum += 0.5;
                    continue;
                }
                if (status == global::Genealogy.GenotypeCode.Item1)
                {
                    missing += 1.0;
                }
            }
            // If every sample is missing, called is 0 and the frequency becomes NaN from 0/0; an
            // empty array also makes the missing rate NaN.
            double called = Genotypes.Length - missing;
            _minorAlleleFrequency = alleleSum / called;
            // The fold keeps the result at or below 0.5, whichever allele the codes count.
            _minorAlleleFrequency = System.Math.Min(_minorAlleleFrequency, 1.0 - _minorAlleleFrequency);
            _missingRate = missing / Genotypes.Length;
        }

        /// <summary>
        /// The array reference is stored, not copied, and the statistics are not recomputed if its
        /// contents change after the first read.
        /// </summary>
        public Sequence(global::Genealogy.IndexRecord type, global::Genealogy.GenotypeCode[] values)
        {
            Genotypes = values;
            Alleles = type;
        }

        public string GenotypeString(int index)
        {
            global::Genealogy.GenotypeCode status = Genotypes[index];
            if (status == global::Genealogy.GenotypeCode.Item3)
            {
                // A homozygous Item3 call uses AlternateChar, falling back to ReferenceChar when
                // AlternateChar is the character '0'.
                char allele = ((Alleles.AlternateChar != '0') ? Alleles.AlternateChar : Alleles.ReferenceChar);
                return new string(allele, 1) + new string(allele, 1);
            }
            if (status == global::Genealogy.GenotypeCode.Item0)
            {
                return new string(Alleles.ReferenceChar, 1) + new string(Alleles.ReferenceChar, 1);
            }
            if (status == global::Genealogy.GenotypeCode.Item2)
            {
                return new string(Alleles.ReferenceChar, 1) + new string(Alleles.AlternateChar, 1);
            }
            // Item1 and any unlisted code both yield an empty string rather than a call.
            if (status == global::Genealogy.GenotypeCode.Item1)
            {
                return string.Empty;
            }
            return string.Empty;
        }

        public global::Genealogy.GenotypeCode GenotypeAt(int index)
        {
            return Genotypes[index];
        }
    }
}
