/*
 * Pairs one component name with its percentage, held as a double.
 */
using System.Xml.Serialization;

namespace AdmixtureStudio
{
    public class CalculatorComponentResult
    {
        public string Component { get; set; }
        public double Percentage { get; set; }
    }
}
