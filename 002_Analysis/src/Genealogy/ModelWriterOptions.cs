/*
 * Flags enum: Primary | Secondary gives 3, and None (0) sets neither bit.
 */
using System;

namespace Genealogy
{
    [Flags]
    public enum ModelWriterOptions
    {
        None = 0,
        Primary = 1,
        Secondary = 2
    }
}
