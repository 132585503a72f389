/*
 * A supported device with its PCI identifiers and its dependencies, read from repeated PCIInfo and
 * Dependency child elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentDevice : DisplayString
    {
        [XmlAttribute("componentID")]
        public string ComponentID = string.Empty;

        [XmlAttribute("embedded")]
        public string Embedded = string.Empty;

        [XmlElement("PCIInfo")]
        public List<ComponentDevicePciInfo> PCI = new List<ComponentDevicePciInfo>();

        [XmlElement("Dependency")]
        public List<ComponentDependency> Dependencies = new List<ComponentDependency>();
    }
}
