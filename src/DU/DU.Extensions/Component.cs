/*
 * Base for manifest components whose fields map to XML attributes. Timestamp and ReleaseDate
 * default to the local time when the object is built. Ordering compares ReleaseID.
 */
using System;
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public abstract class Component : IComparable
    {
        [XmlAttribute("dateTime")]
        public string Timestamp = DateTime.Now.ToString("o");

        [XmlAttribute("torritixVersion")]
        public string TorritixVersion;

        [XmlAttribute("hashMD5")]
        public string Md5HashValue;

        [XmlAttribute("path")]
        public string ManifestPath;

        /// <summary>
        /// Formatted as the full month name, a two-digit day and a four-digit year.
        /// </summary>
        [XmlAttribute("releaseDate")]
        public string ReleaseDate = DateTime.Now.ToString("MMMM dd, yyyy");

        [XmlAttribute("releaseID")]
        public string ReleaseID;

        [XmlAttribute("schemaVersion")]
        public string SchemaVersion;

        [XmlAttribute("size")]
        public long Size;

        [XmlAttribute("vendorVersion")]
        public string VendorVersion;

        /// <summary>
        /// Not serialized; set by code rather than read from XML.
        /// </summary>
        [XmlIgnore]
        public string FilePath = string.Empty;

        int IComparable.CompareTo(object obj)
        {
            if (obj == null)
            {
                // A null argument compares against a null id: any non-null ReleaseID sorts after
                // it, and a null ReleaseID compares as equal.
                return string.Compare(ReleaseID, null);
            }

            var c = obj as Component;

            return string.Compare(ReleaseID, c.ReleaseID);
        }
    }
}
