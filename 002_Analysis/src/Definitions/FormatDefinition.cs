using App.Strings;
using Genealogy;
using Index;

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
}
