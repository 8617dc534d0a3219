/*
 * Lists import formats, each with a Description label. Members are numbered implicitly from 0
 * (Ftdna) to 9 (Vcf), so inserting or reordering members shifts every later number.
 */
using System.ComponentModel;

namespace Analysis
{
    public enum ImportFormat
    {
        [Description("FTDNA")]
        Ftdna,
        [Description("FTDNA 1.1")]
        Ftdna11,
        [Description("23andme")]
        TwentyThreeAndMe,
        [Description("DecodeMe")]
        DecodeMe,
        [Description("Ancestry")]
        Ancestry,
        [Description("Genographic 2.0")]
        Genographic20,
        [Description("Eigenstrat")]
        Eigenstrat,
        [Description("DIYDodecad")]
        DiyDodecad,
        [Description("PLink")]
        PLink,
        [Description("VCF")]
        Vcf
    }
}
