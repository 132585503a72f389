/*
 * Supported systems as Brand elements. ToString joins each brand's display text with ", ".
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentSupportedSystems
    {
        [XmlAttribute("display")]
        public string Display = string.Empty;

        [XmlElement("Brand")]
        public List<ComponentBrand> Brands = new List<ComponentBrand>();

        public override string ToString()
        {
            return string.Join(", ", Brands);
        }
    }
}
