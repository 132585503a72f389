/*
 * Collects the repeated Certification elements into one list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentISVCertifications
    {
        [XmlElement("Certification")]
        public List<Certification> ISVCertificationList = new List<Certification>();
    }
}
