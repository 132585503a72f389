/*
 * Operating-system requirement read from XML attributes. The version parts and the architecture
 * stay null when absent, while code and vendor default to empty.
 */
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentOS : DisplayString
    {
        [XmlAttribute("osCode")]
        public string Code = string.Empty;

        [XmlAttribute("osVendor")]
        public string Vendor = string.Empty;

        [XmlAttribute("majorVersion")]
        public string MajorVersion;

        [XmlAttribute("minorVersion")]
        public string MinorVersion;

        [XmlAttribute("spMajorVersion")]
        public string SvcPkMajorVersion;

        [XmlAttribute("spMinorVersion")]
        public string SvcPkMinorVersion;

        [XmlAttribute("osArch")]
        public string CpuArchitecture;

        [XmlIgnore]
        public string Version
        {
            get
            {
                // Returns "any" when no major version is given. Otherwise gives "major.minor":
                // major 10 and minor 0 give "10.0", and a missing minor gives "10.".
                if (string.IsNullOrEmpty(MajorVersion))
                {
                    return "any";
                }
                return string.Format("{0}.{1}", MajorVersion, MinorVersion);
            }
        }
    }
}
