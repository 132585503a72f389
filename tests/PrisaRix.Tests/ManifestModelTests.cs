/*
 * Pins the XML shape of the manifest model: a SoftwareComponent must survive an XmlSerializer
 * round trip, and CDataString must write its text as a CDATA section tagged with a lang attribute
 * and read it back. Further tests fix CDataString equality, the ReleaseID ordering used by
 * List.Sort, and when UpdateResult counts as fully successful.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Torritix.DU.Extensions;
using Xunit;

namespace Torritix.DU.Tests
{
    public class ManifestModelTests
    {
        [Fact]
        public void SoftwareComponentRoundTripsThroughXml()
        {
            // Mixes a plain string, CDATA display text, value and display pairs and a nested
            // device list, so each shape is checked after reading back.
            var component = new SoftwareComponent
            {
                ReleaseID = "PRX01",
                Name = new DisplayString { Display = new CDataString("System BIOS") },
                ComponentType = new ComponentValue { Value = "BIOS", Display = new CDataString("BIOS") },
                Criticality = new ComponentValue { Value = "1", Display = new CDataString("Urgent") },
                SupportedDevices = new ComponentSupportedDevices { Devices = { new ComponentDevice { ComponentID = "159" } } }
            };
            var serializer = new XmlSerializer(typeof(SoftwareComponent));
            var writer = new StringWriter();
            serializer.Serialize(writer, component);

            var read = (SoftwareComponent)serializer.Deserialize(new StringReader(writer.ToString()));

            Assert.Equal("PRX01", read.ReleaseID);
            Assert.Equal("System BIOS", read.Name.Display.Value);
            Assert.Equal("BIOS", read.ComponentType.Value);
            Assert.Equal("1", read.Criticality.Value);
            Assert.Equal("159", Assert.Single(read.SupportedDevices.Devices).ComponentID);
        }

        [Theory]
        [InlineData("Audio & <Video>", "fr", "<Display lang=\"fr\"><![CDATA[Audio & <Video>]]></Display>")]
        [InlineData("", "en", "<Display lang=\"en\" />")]
        public void CDataStringWritesItsValueAsCDataWithItsLanguage(string value, string language, string xml)
        {
            // The root is named Display; an empty namespace set and an omitted declaration keep
            // the output to the bare element so it can be compared as an exact string.
            var serializer = new XmlSerializer(typeof(CDataString), new XmlRootAttribute("Display"));
            var writer = new StringWriter();
            using (var xmlWriter = XmlWriter.Create(writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.Serialize(xmlWriter, new CDataString(value, language), new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
            }

            var read = (CDataString)serializer.Deserialize(new StringReader(writer.ToString()));

            // The first row shows ampersand and angle brackets kept raw inside CDATA; the second
            // shows an empty value written as a self-closing element carrying only its lang
            // attribute.
            Assert.Equal(xml, writer.ToString());
            Assert.Equal(value, read.Value);
            Assert.Equal(language, read.Language);
        }

        /// <summary>
        /// ReadXml must consume an empty element whole and leave the reader on the following
        /// sibling, here Next, so that reading of the parent can carry on from there.
        /// </summary>
        [Fact]
        public void CDataStringReadsPastAnEmptyElement()
        {
            var reader = XmlReader.Create(new StringReader("<Name><Display lang=\"fr\" /><Next /></Name>"));
            reader.ReadToDescendant("Display");
            var display = new CDataString();

            display.ReadXml(reader);

            Assert.Equal("fr", display.Language);
            Assert.Equal("Next", reader.LocalName);
        }

        /// <summary>
        /// Equality compares both value and language, also accepts a plain string of the same
        /// value, and is false for an unrelated type such as an int.
        /// </summary>
        [Fact]
        public void CDataStringEqualsItsValue()
        {
            var display = new CDataString("BIOS");

            Assert.True(display.Equals("BIOS"));
            Assert.True(display.Equals(new CDataString("BIOS")));
            Assert.False(display.Equals(new CDataString("Driver")));
            Assert.False(display.Equals(new CDataString("BIOS", "fr")));
            Assert.False(display.Equals(1));
        }

        [Fact]
        public void ComponentsSortByReleaseId()
        {
            var components = new List<SoftwareComponent>
            {
                new SoftwareComponent { ReleaseID = "B2" },
                new SoftwareComponent { ReleaseID = "A1" },
                new SoftwareComponent { ReleaseID = "C3" }
            };

            components.Sort();

            Assert.Equal(new[] { "A1", "B2", "C3" }, components.ConvertAll(component => component.ReleaseID));
        }

        /// <summary>
        /// Three updates with the third argument as the failure count: zero failures is all
        /// successful, a single failure is not.
        /// </summary>
        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        public void UpdateResultIsAllSuccessfulOnlyWithoutFailures(int failed, bool allSuccessful)
        {
            Assert.Equal(allSuccessful, new UpdateResult(3, 3 - failed, failed, false).AllSuccessful);
        }
    }
}
