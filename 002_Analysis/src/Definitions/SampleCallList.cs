using System.Collections.Generic;

namespace Definitions {

    /// <summary>
    /// A record's genotypes, parsed: one call per sample.
    /// </summary>
    public class SampleCallList : List<SampleCall> {
        public virtual bool IsUnparsed => false;
    }
}
