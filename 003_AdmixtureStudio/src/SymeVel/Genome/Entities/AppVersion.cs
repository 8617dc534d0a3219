/*
 * Names an app with a numeric version, release date and a flag about deprecating older versions.
 */
using System;

namespace SymeVel.Genome.Entities
{
    public class AppVersion
    {
        public string Name { get; set; }
        public double Version { get; set; }
        public DateTime ReleaseDate { get; set; }
        public bool DeprecateOldVersions { get; set; }
    }
}
