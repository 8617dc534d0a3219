using App.Strings;
using Definitions;
using Genealogy;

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
