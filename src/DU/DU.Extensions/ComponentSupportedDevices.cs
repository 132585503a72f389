/*
 * Collects the repeated Device elements into one list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentSupportedDevices
    {
        [XmlElement("Device")]
        public List<ComponentDevice> Devices = new List<ComponentDevice>();
    }
}
