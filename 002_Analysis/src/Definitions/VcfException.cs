using System;

namespace Definitions {

    /// <summary>
    /// An error in a VCF header or record.
    /// </summary>
    public class VcfException : Exception {
        public VcfException(string message, Exception inner) : base(message, inner) {
        }
    }
}
