/*
 * Describes a dependency read from XML attributes, each defaulting to empty. Every value,
 * including rebootToContinue, is kept as raw text.
 */
using System;
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentDependency : DisplayString
    {
        [XmlAttribute("componentID")]
        public string ComponentID = string.Empty;

        [XmlAttribute("componentType")]
        public string ComponentType = string.Empty;

        [XmlAttribute("context")]
        public string Context = string.Empty;

        [XmlAttribute("prerequisite")]
        public string PrerequisiteID = string.Empty;

        [XmlAttribute("version")]
        
        public string Version = string.Empty;

        [XmlAttribute("rebootToContinue")]
        public string RebootFlag = string.Empty;
    }
}
