/*
 * ISV details: an optional display name and a list of Product elements, matching the element rule
 * noted below.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class Data
    {
        //<!ELEMENT ISV (Name?, Product*)>
        [XmlElement("Name")]
        public DisplayString Name;

        [XmlElement("Product")]
        public List<ISVProduct> ISVProductList = new List<ISVProduct>();

    }
}
