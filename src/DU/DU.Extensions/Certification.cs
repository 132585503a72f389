/*
 * Holds one certification read from an ISV element.
 */
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class Certification
    {
        [XmlElement("ISV")]
        public Data ISVInfo;  
    }

    
}
