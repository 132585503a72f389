/*
 * A model entry with a systemID attribute. ToString shows the display text followed by the id in
 * parentheses.
 */
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentModel : DisplayString
    {
        [XmlAttribute("systemID")]
        public string SystemID = string.Empty;


        public override string ToString()
        {
            return string.Format("{0} ({1})", Display.Value, SystemID);
        }
    }
}
