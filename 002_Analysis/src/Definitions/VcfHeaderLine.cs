using App.Strings;

namespace Definitions {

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
}
