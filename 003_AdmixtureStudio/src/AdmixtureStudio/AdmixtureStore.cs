/*
 * Wraps one Calculators object, created at construction; its inner list starts null.
 */
using System.Xml.Serialization;

namespace AdmixtureStudio
{
    public class AdmixtureStore
    {
        public Calculators Calculators { get; set; }

        public AdmixtureStore()
        {
            Calculators = new Calculators();
        }
    }
}
