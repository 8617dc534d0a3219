using System.Collections.Generic;
using System.Linq;
using App.Strings;

namespace Definitions {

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
}
