using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    /// <summary>
    /// An ISV product with id, version and allVersions attributes. ToString returns only the
    /// display text.
    /// </summary>
    public class ISVProduct : DisplayString
    {
        [XmlAttribute("productID")]
        public string ProductID = string.Empty;

        [XmlAttribute("allVersions")]
        public string AllVersions = string.Empty;

        [XmlAttribute("version")]
        public string Version = string.Empty;

        public override string ToString()
        {
            return string.Format("{0}", Display.Value);
        }
    }
}
