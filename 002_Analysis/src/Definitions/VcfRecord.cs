using System.Collections.Generic;
using System.Linq;

namespace Definitions {

    /// <summary>
    /// One VCF record. Alleles holds the reference first, then the alternates. Quality is NaN when
    /// missing. Filters is null when no filter was applied and empty when the record passed.
    /// </summary>
    public class VcfRecord {
        public string Chromosome;
        public int Position;
        public string Id;
        public IList<Allele> Alleles = new List<Allele>();
        public double Quality = double.NaN;
        public ICollection<string> Filters;
        public IDictionary<string, object> Info = new Dictionary<string, object>();
        public SampleCallList Samples = new SampleCallList();

        public Allele Reference => Alleles[0];
        public IList<Allele> Alternates => Alleles.Skip(1).ToList();
        public bool HasAlternates => Alleles.Count > 1;
        public bool HasQuality => !double.IsNaN(Quality);
        public bool HasFilters => Filters != null && Filters.Count > 0;
        public bool IsPassed => Filters != null && Filters.Count == 0;

        public Allele Alternate(int i) => Alleles[i + 1];

        public IDictionary<string, object> GetInfo() => Info;

        public SampleCall Sample(string name) => Samples.FirstOrDefault(sample => sample.Name == name);

        /// <summary>
        /// The largest ploidy among the samples, or the given one when no sample has any.
        /// </summary>
        public int Ploidy(int defaultPloidy) {
            int ploidy = Samples.Select(sample => sample.Ploidy).DefaultIfEmpty().Max();
            return ploidy > 0 ? ploidy : defaultPloidy;
        }
    }
}
