namespace Definitions {

    /// <summary>
    /// How a header line gives its count of values: Fixed (its Number), a: one per alternate
    /// allele, b: one per allele (the reference included), B: one per possible genotype.
    /// </summary>
    public enum FieldCountKind {
        Fixed,
        a,
        b,
        B
    }
}
