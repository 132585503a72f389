/*
 * Holds a URL attribute; ToString returns the URL itself.
 */
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentImportantInfo
    {
        [XmlAttribute("URL")]
        public string Url = string.Empty;

        public override string ToString()
        {
            return Url;
        }
    }
}
