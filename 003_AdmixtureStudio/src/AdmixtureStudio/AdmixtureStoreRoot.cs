/*
 * Top-level wrapper holding one AdmixtureStore. The constructor creates it, and that store in turn
 * creates its Calculators.
 */
using System.Xml.Serialization;

namespace AdmixtureStudio
{
    public class AdmixtureStoreRoot
    {
        public AdmixtureStore AdmixtureStore { get; set; }
        public AdmixtureStoreRoot()
        {
            AdmixtureStore = new AdmixtureStore();
        }
    }
}
