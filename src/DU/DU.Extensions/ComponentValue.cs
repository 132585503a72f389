/*
 * A display string paired with a value attribute; ToString puts the display text in parentheses
 * after the value.
 */
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentValue : DisplayString
    {
        [XmlAttribute("value")]
        public string Value = string.Empty;

        public override string ToString()
        {
            return string.Format("{0} ({1})", Value, Display.Value);
        }
    }
}
