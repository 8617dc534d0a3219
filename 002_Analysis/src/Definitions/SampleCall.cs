using System.Collections.Generic;

namespace Definitions {

    /// <summary>
    /// One sample's genotype in a VCF record: its alleles (as many as its ploidy), phasing, the
    /// standard integer fields (-1 or null when absent), its filter and any other fields by key.
    /// </summary>
    public class SampleCall {
        public string Name;
        public IList<Allele> Alleles = new List<Allele>();
        public bool IsPhased;
        public int ReadDepth = -1;
        public int GenotypeQuality = -1;
        public int[] AlleleDepths;
        public int[] Likelihoods;
        public string Filter;
        public IDictionary<string, object> Fields = new Dictionary<string, object>();

        public int Ploidy => Alleles.Count;
        public bool HasGenotype => Alleles.Count > 0;
        public bool HasReadDepth => ReadDepth != -1;
        public bool HasGenotypeQuality => GenotypeQuality != -1;
        public bool HasLikelihoods => Likelihoods != null;
        public bool HasFilter => Filter != null;

        public Allele Allele(int i) => Alleles[i];

        public bool HasField(string key) => Fields.ContainsKey(key);

        public object Field(string key) => Fields[key];
    }
}
