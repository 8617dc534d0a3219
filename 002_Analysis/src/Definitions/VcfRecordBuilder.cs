namespace Definitions {

    /// <summary>
    /// Builds a record from another: DropGenotypes drops the genotypes, Build gives the record.
    /// </summary>
    public class VcfRecordBuilder {
        private VcfRecord row;

        public VcfRecordBuilder(VcfRecord row) {
            this.row = row;
        }

        public VcfRecordBuilder DropGenotypes() {
            row = new VcfRecord { Chromosome = row.Chromosome, Position = row.Position, Id = row.Id, Alleles = row.Alleles, Quality = row.Quality, Filters = row.Filters, Info = row.Info };
            return this;
        }

        public VcfRecord Build() => row;
    }
}
