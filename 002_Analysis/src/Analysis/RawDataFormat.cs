/*
 * Lists raw-data formats, each labelled by a Description and, on most members, a Display name.
 * Members are numbered implicitly from 0 (Ftdna10) to 14 (MyHeritage20).
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Analysis
{
    public enum RawDataFormat
    {
        /// <summary>
        /// Ftdna10, Ftdna11, Ftdna20, Autodetect and Unknown carry no Display attribute.
        /// </summary>
        [Description("FTDNA 1.0")]
        Ftdna10,
        [Description("FTDNA 1.1")]
        Ftdna11,
        [Description("FTDNA 2.0")]
        Ftdna20,
        [Description("23andme")]
        [Display(Name = "23andme")]
        TwentyThreeAndMe,
        [Description("DecodeME")]
        [Display(Name = "DecodeME")]
        DecodeMe,
        [Description("Ancestry")]
        [Display(Name = "Ancestry")]
        Ancestry,
        [Description("GENO 2.0")]
        [Display(Name = "GENO 2.0")]
        Geno20,
        /// <summary>
        /// Autodetect (7) and Unknown (8) sit mid-sequence, so DiyDodecad takes 9.
        /// </summary>
        [Description("Autodetect")]
        Autodetect,
        [Description("Unknown")]
        Unknown,
        [Description("DIYDodecad")]
        [Display(Name = "DIYDodecad")]
        DiyDodecad,
        [Description("SelfDecode")]
        [Display(Name = "SelfDecode")]
        SelfDecode,
        /// <summary>
        /// The Description has a space and the Display name none, so the two labels differ.
        /// </summary>
        [Description("Genome Studio")]
        [Display(Name = "GenomeStudio")]
        GenomeStudio,
        [Description("VCF")]
        [Display(Name = "VCF")]
        Vcf,
        /// <summary>
        /// Ftdna30 follows Vcf and takes 13, so FTDNA versions are not contiguous.
        /// </summary>
        [Description("FTDNA 3.0")]
        [Display(Name = "FTDNA 3.0")]
        Ftdna30,
        [Description("MyHeritage 2.0")]
        [Display(Name = "MyHeritage 2.0")]
        MyHeritage20
    }
}
