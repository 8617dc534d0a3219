using App.Strings;
using Genealogy;
using Index;

namespace Definitions {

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
