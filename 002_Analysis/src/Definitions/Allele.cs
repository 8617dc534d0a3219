using App.Strings;

namespace Definitions {

    /// <summary>
    /// One allele of a VCF record, by its bases. Alleles with the same bases are equal.
    /// </summary>
    public class Allele {

        /// <summary>
        /// The no-call allele: its bases are the missing marker.
        /// </summary>
        public static readonly Allele NoCall = new Allele(StringTable.GetString34());

        public readonly string Bases;

        public Allele(string bases) {
            Bases = bases;
        }

        public bool IsNoCall => Equals(NoCall);

        public override bool Equals(object obj) => obj is Allele && ((Allele)obj).Bases == Bases;

        public override int GetHashCode() => Bases.GetHashCode();

        public override string ToString() => Bases;
    }
}
