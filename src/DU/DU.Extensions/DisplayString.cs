using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    /// <summary>
    /// Base for elements carrying a Display child; ToString returns its text.
    /// </summary>
    public class DisplayString
    {
        [XmlElement("Display")]
        public CDataString Display = new CDataString();

        public override string ToString()
        {
            return Display.Value;
        }
    }
}
