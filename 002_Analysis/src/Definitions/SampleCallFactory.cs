using System.Linq;

namespace Definitions {

    public static class SampleCallFactory {

        /// <summary>
        /// A sample whose ploidy alleles are all no-calls, with no other field.
        /// </summary>
        public static SampleCall CreateMissing(string name, int ploidy) {
            return new SampleCall { Name = name, Alleles = Enumerable.Repeat(Allele.NoCall, ploidy).ToList() };
        }
    }
}
