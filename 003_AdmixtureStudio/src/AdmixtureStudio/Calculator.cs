/*
 * Plain data record for one calculator: text metadata, four boolean flags, author and release
 * data, remote locations and a component count, with no behaviour of its own.
 */
using System;
using System.Xml.Serialization;

namespace AdmixtureStudio
{
    public class Calculator
    {
        public string ManifestoVersion { get; set; }
        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ShortDescription { get; set; }
        public string TargetPopulation { get; set; }
        public string Oracle { get; set; }
        public string Era { get; set; }
        public string Score { get; set; }
        /// <summary>
        /// The four bools default to false when unset, so a new Calculator starts with Enabled and
        /// ProOnly both false.
        /// </summary>
        public bool Populations { get; set; }
        public bool Map { get; set; }
        public bool Enabled { get; set; }
        public bool ProOnly { get; set; }
        public string Author { get; set; }
        public string Web { get; set; }
        public string Email { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// ReleaseDate defaults to DateTime.MinValue when not set.
        /// </summary>
        public DateTime ReleaseDate { get; set; }

        public string DownloadUrl { get; set; }
        public string GeoJsonMapUrl { get; set; }
        public string GeoJsonContent { get; set; }
        public int NumberOfComponents { get; set; }
        public string ReferencePanel { get; set; }
    }
}
