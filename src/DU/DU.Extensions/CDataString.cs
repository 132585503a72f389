/*
 * Wraps a string with a language tag and handles its own XML serialization. The language is
 * written as a lang attribute and the text as a CDATA section. Implicit conversions to and from
 * string let it stand in for plain text.
 */
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace Torritix.DU.Extensions
{
    public class CDataString : IXmlSerializable
    {
        private const string LANG = "lang";
        public string Value = string.Empty;
        public string Language = "en";

        public CDataString() { }

        public CDataString(string val, string lang = "en")
        {
            Value = val;
            Language = lang;
        }

        public XmlSchema GetSchema() { return null; }

        public void ReadXml(XmlReader reader)
        {
            if (reader.HasAttributes)
            {
                // If the element has attributes but no lang, Language becomes empty rather than
                // "en". If the element has no attributes at all, Language keeps its current value.
                Language = reader.GetAttribute(LANG) ?? string.Empty;
            }

            // ReadElementContentAsString consumes the whole element. The Read in the else branch
            // steps past an empty element, so the reader ends after the element in both cases.
            if (!reader.IsEmptyElement)
            {
                Value = reader.ReadElementContentAsString() ?? string.Empty;
            }
            else
            {
                reader.Read();
            }
        }
        
        public void WriteXml(XmlWriter writer)
        { 
            // An empty language writes no attribute. Whitespace-only text writes no CDATA, so
            // reading it back leaves Value at its empty default.
            if (!string.IsNullOrEmpty(Language))
            {
                writer.WriteAttributeString(LANG, Language);
            }

            if (!string.IsNullOrWhiteSpace(Value))
            {
                writer.WriteCData(Value);
            }
        }

        public static implicit operator string(CDataString val)
        {
            return val.Value;
        }

        public static implicit operator CDataString(string val)
        {
            // A string converted this way keeps the default "en" language.
            return new CDataString { Value = val };
        }

        public override bool Equals(object obj)
        {
            CDataString other = obj as CDataString;
            if (other != null)
            {
                return Value == other.Value && Language == other.Language;
            }

            // A plain string is equal when it matches Value; its language is not checked.
            return obj is string && Value == (string)obj;
        }

        public override int GetHashCode()
        {
            return (Value?.GetHashCode() ?? 0) + (Language?.GetHashCode() ?? 0);
        }
    }
}
