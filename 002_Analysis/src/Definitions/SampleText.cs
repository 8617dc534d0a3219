namespace Definitions {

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
}
