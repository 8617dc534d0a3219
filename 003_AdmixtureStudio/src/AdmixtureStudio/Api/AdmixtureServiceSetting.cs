/*
 * Holds a single string setting, the license check URL.
 */
using System.Xml.Serialization;

namespace AdmixtureStudio.Api
{
    public class AdmixtureServiceSetting
    {
        public string LicenseCheckUrl { get; set; }
    }
}
