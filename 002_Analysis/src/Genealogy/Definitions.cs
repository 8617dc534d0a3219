using System;
using System.Collections.Generic;
using System.Linq;
using App.Strings;
using Definitions;
using Genealogy;
using Index;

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

    public static class SampleCallFactory {

        /// <summary>
        /// A sample whose ploidy alleles are all no-calls, with no other field.
        /// </summary>
        public static SampleCall CreateMissing(string name, int ploidy) {
            return new SampleCall { Name = name, Alleles = Enumerable.Repeat(Allele.NoCall, ploidy).ToList() };
        }
    }

    /// <summary>
    /// A record's genotypes, parsed: one call per sample.
    /// </summary>
    public class SampleCallList : List<SampleCall> {
        public virtual bool IsUnparsed => false;
    }

    /// <summary>
    /// A record's genotypes not parsed yet: the text of its sample columns as read.
    /// </summary>
    public class SampleText : SampleCallList {
        public readonly string Unparsed;

        public SampleText(string unparsed) {
            Unparsed = unparsed;
        }

        public override bool IsUnparsed => true;
    }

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

    /// <summary>
    /// A VCF header line: key and value. Id names the line; it is the key unless given apart.
    /// </summary>
    public class VcfHeaderLine {
        public readonly string Key;
        public readonly string Id;
        public readonly string Value;

        public VcfHeaderLine(string key, string value, string id = null) {
            Key = key;
            Value = value;
            Id = id ?? key;
        }

        public override string ToString() => Key + StringTable.GetString24() + Value;
    }

    /// <summary>
    /// A VCF header: its meta lines in order and its sample names. A FILTER line is a VcfHeaderLine with
    /// the FILTER key whose Id is the filter's name.
    /// </summary>
    public class VcfHeader {

        /// <summary>
        /// The fixed column names, in column order.
        /// </summary>
        public static readonly string[] ColumnNames = { StringTable.ChromosomeColumn(), StringTable.PositionColumn(), StringTable.IdColumn(), StringTable.ReferenceColumn(), StringTable.AlternateColumn(), StringTable.QualityColumn(), StringTable.GetString210(), StringTable.GetString211() };

        public readonly IEnumerable<VcfHeaderLine> Lines;
        public readonly IList<string> SampleNames;

        public VcfHeader(IEnumerable<VcfHeaderLine> values, IList<string> sampleNames = null) {
            Lines = values;
            SampleNames = sampleNames ?? new List<string>();
        }

        public bool HasSamples => SampleNames.Count > 0;

        public bool IsFilter(string id) => Lines.Any(line => line.Key == StringTable.GetString210() && line.Id == id);

        public bool HasInfoDefinition(string id) => GetInfoDefinition(id) != null;

        public bool HasFormatDefinition(string id) => GetFormatDefinition(id) != null;

        public InfoDefinition GetInfoDefinition(string id) => Lines.OfType<InfoDefinition>().FirstOrDefault(line => line.Id == id);

        public FormatDefinition GetFormatDefinition(string id) => Lines.OfType<FormatDefinition>().FirstOrDefault(line => line.Id == id);
    }

    /// <summary>
    /// The file format line: its key and the version written.
    /// </summary>
    public static class FormatVersion {
        public static readonly KeyValuePair<string, string> Current = new KeyValuePair<string, string>(StringTable.FormatVersionKey(), StringTable.FormatVersionValue());

        /// <summary>
        /// True for the format line's key, which the writer puts first on its own.
        /// </summary>
        public static bool IsReserved(string id) => id == Current.Key;
    }

    /// <summary>
    /// How a header line gives its count of values: Fixed (its Number), a: one per alternate
    /// allele, b: one per allele (the reference included), B: one per possible genotype.
    /// </summary>
    public enum FieldCountKind {
        Fixed,
        a,
        b,
        B
    }

    /// <summary>
    /// An error in a VCF header or record.
    /// </summary>
    public class VcfException : Exception {
        public VcfException(string message, Exception inner) : base(message, inner) {
        }
    }

    /// <summary>
    /// Gives one shared instance for equal names.
    /// </summary>
    public class NameResolver {
        public string Resolve(string name) => string.Intern(name);
    }

    public static class Delimiters {

        /// <summary>
        /// Separates the names in a FILTER column: the text the writer joins them with.
        /// </summary>
        public static readonly string[] FilterDelimiters = { StringTable.GetString121() };
    }
}

namespace Index {

    /// <summary>
    /// A structured header line: its ID, how its count is given (Number when fixed), its value
    /// type (FieldType: Integer, Float, String, Character, Flag) and its description.
    /// </summary>
    public abstract class FieldDefinition : VcfHeaderLine {
        public readonly FieldCountKind CountKind;
        public readonly int Number;
        public readonly FieldType Type;
        public readonly string Description;

        protected FieldDefinition(string key, string id, int number, FieldCountKind kind, FieldType type, string description) : base(key, null, id) {
            Number = number;
            CountKind = kind;
            Type = type;
            Description = description;
        }

        public bool IsFixedCount => CountKind == FieldCountKind.Fixed;

        /// <summary>
        /// The number of values in the given record. For one per genotype, the ploidy is the
        /// record's (2 without samples): n alleles and ploidy p give (n + p - 1)! / (p! (n - 1)!).
        /// </summary>
        public int Count(VcfRecord row) {
            int alleles = row.Alleles.Count, count = 1;
            switch (CountKind) {
                case FieldCountKind.a:
                    return alleles - 1;
                case FieldCountKind.b:
                    return alleles;
                case FieldCountKind.B:
                    for (int i = 1; i <= row.Ploidy(2); i++) {
                        count = count * (alleles + i - 1) / i;
                    }
                    return count;
            }
            return Number;
        }

        public override string ToString() {
            string number = IsFixedCount ? Number.ToString() : CountKind == FieldCountKind.a ? StringTable.CountPerAlternate() : CountKind == FieldCountKind.b ? StringTable.CountPerAllele() : StringTable.CountPerGenotype();
            string[] types = { StringTable.IntegerType(), StringTable.FloatType(), StringTable.StringType(), StringTable.CharacterType(), StringTable.FlagType() };
            return Key + StringTable.GetString24() + string.Format(StringTable.HeaderLineFields(), Id, number, types[(int)Type], Description);
        }
    }
}

namespace Definitions {

    /// <summary>
    /// A FORMAT header line: a per-sample field.
    /// </summary>
    public class FormatDefinition : FieldDefinition {
        public FormatDefinition(string id, int number, FieldType type, string description) : base(StringTable.GetString14(), id, number, FieldCountKind.Fixed, type, description) {
        }

        public FormatDefinition(string id, FieldCountKind kind, FieldType type, string description) : base(StringTable.GetString14(), id, -1, kind, type, description) {
        }
    }

    /// <summary>
    /// An INFO header line: a per-record annotation.
    /// </summary>
    public class InfoDefinition : FieldDefinition {
        public InfoDefinition(string id, int number, FieldType type, string description) : base(StringTable.GetString211(), id, number, FieldCountKind.Fixed, type, description) {
        }

        public InfoDefinition(string id, FieldCountKind kind, FieldType type, string description) : base(StringTable.GetString211(), id, -1, kind, type, description) {
        }
    }
}
