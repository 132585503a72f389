/*
 * A brand entry with key and prefix attributes, a list of Model elements, and display text
 * inherited from DisplayString.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentBrand : DisplayString
    {
        [XmlAttribute("key")]
        public string Key = string.Empty;

        [XmlAttribute("prefix")]
        public string Prefix = string.Empty;

        [XmlElement("Model")]
        public List<ComponentModel> Models = new List<ComponentModel>();
    }
}
