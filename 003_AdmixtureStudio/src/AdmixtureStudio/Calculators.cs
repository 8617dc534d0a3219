/*
 * Wraps a list of Calculator entries; the list starts null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AdmixtureStudio
{
    public class Calculators
    {
        public List<Calculator> Calculator { get; set; }
    }
}
