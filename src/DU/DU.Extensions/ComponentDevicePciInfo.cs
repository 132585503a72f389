/*
 * PCI identifiers for one device, each taken as text from an attribute and empty when the
 * attribute is absent.
 */
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentDevicePciInfo
    {
        [XmlAttribute("deviceID")]
        public string DeviceID = string.Empty;

        [XmlAttribute("vendorID")]
        public string VendorID = string.Empty;

        [XmlAttribute("subDeviceID")]
        public string SubDeviceID = string.Empty;

        [XmlAttribute("subVendorID")]
        public string SubVendorID = string.Empty;
    }
}
