/*
 * Collects the repeated OperatingSystem elements into one list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentSupportedOSs
    {
        [XmlElement("OperatingSystem")]
        public List<ComponentOS> OSs = new List<ComponentOS>();
    }
}
