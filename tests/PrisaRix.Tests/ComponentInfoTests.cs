/*
 * Checks how ComponentInfo derives its name, version text, update type and urgency from a
 * SoftwareComponent built in memory. The Info helper fills only the fields these properties read,
 * and the view model tests reuse it to build their components.
 */
using Torritix.DU.Extensions;
using Torritix.GUI.Core.Constants;
using Xunit;

namespace Torritix.DU.Tests
{
    public class ComponentInfoTests
    {
        /// <summary>
        /// Defaults give a Driver of criticality 2 with no versions; the fixed manifest path is
        /// what Name falls back to when the display name is empty.
        /// </summary>
        internal static ComponentInfo Info(string name = "Driver", string type = "Driver", string criticality = "2",
            string torritixVersion = null, string vendorVersion = null)
        {
            return new ComponentInfo(new SoftwareComponent
            {
                Name = new DisplayString { Display = new CDataString(name) },
                ComponentType = new ComponentValue { Display = new CDataString(type) },
                Criticality = new ComponentValue { Value = criticality },
                TorritixVersion = torritixVersion,
                VendorVersion = vendorVersion,
                ManifestPath = "manifests/PRX09.xml"
            });
        }

        /// <summary>
        /// Both versions are supplied so the name can be cut before them: "Audio Driver, 6.0 A03,
        /// v6.0" and "Audio Driver, 6.0" both become "Audio Driver", and an empty display gives
        /// PRX09, the manifest file name without folder or extension.
        /// </summary>
        [Theory]
        [InlineData("Audio Driver, 6.0 A03, v6.0", "Audio Driver")]
        [InlineData("Audio Driver, 6.0", "Audio Driver")]
        [InlineData("", "PRX09")]
        public void NameDropsTheVersionsOrFallsBackToTheManifestName(string display, string name)
        {
            Assert.Equal(name, Info(display, torritixVersion: "6.0 A03", vendorVersion: "6.0").Name);
        }

        /// <summary>
        /// Differing versions give "1.2 A00 (1.2)", equal ones collapse to "1.2", a missing vendor
        /// version leaves the other alone, and with neither the text is NA.
        /// </summary>
        [Theory]
        [InlineData("1.2 A00", "1.2", "1.2 A00 (1.2)")]
        [InlineData("1.2", "1.2", "1.2")]
        [InlineData("1.2 A00", null, "1.2 A00")]
        [InlineData(null, null, "NA")]
        public void DisplayVersionShowsBothVersionsWhenTheyDiffer(string torritixVersion, string vendorVersion, string display)
        {
            Assert.Equal(display, Info(torritixVersion: torritixVersion, vendorVersion: vendorVersion).DisplayVersion);
        }

        /// <summary>
        /// Matching ignores case, as the driver and FIRMWARE rows show, and an unrecognised type
        /// such as Dock maps to Unknown.
        /// </summary>
        [Theory]
        [InlineData("Application", ComponentUpdateType.Application)]
        [InlineData("driver", ComponentUpdateType.Driver)]
        [InlineData("FIRMWARE", ComponentUpdateType.Firmware)]
        [InlineData("BIOS", ComponentUpdateType.Bios)]
        [InlineData("Patch/Upgrade", ComponentUpdateType.PatchOrUpgrade)]
        [InlineData("Utility", ComponentUpdateType.Utility)]
        [InlineData("Dock", ComponentUpdateType.Unknown)]
        public void UpdateTypeFollowsTheComponentTypeName(string type, ComponentUpdateType updateType)
        {
            Assert.Equal(updateType, Info(type: type).UpdateType);
        }

        /// <summary>
        /// Criticality 1 to 4 map to Critical, Recommended, Optional and Security; empty or
        /// unlisted values such as 7 fall to Optional.
        /// </summary>
        [Theory]
        [InlineData("1", ComponentUrgencyType.Critical)]
        [InlineData("2", ComponentUrgencyType.Recommended)]
        [InlineData("3", ComponentUrgencyType.Optional)]
        [InlineData("4", ComponentUrgencyType.Security)]
        [InlineData("", ComponentUrgencyType.Optional)]
        [InlineData("7", ComponentUrgencyType.Optional)]
        public void UrgencyFilesEachCriticalityUnderAList(string criticality, ComponentUrgencyType urgency)
        {
            Assert.Equal(urgency, Info(criticality: criticality).Urgency);
        }

        /// <summary>
        /// Covers a match, a miss, and a component with no supported devices, which must answer
        /// false rather than fail.
        /// </summary>
        [Fact]
        public void SoftwareComponentHasComponentIdLooksThroughTheSupportedDevices()
        {
            var info = new ComponentInfo(new SoftwareComponent
            {
                SupportedDevices = new ComponentSupportedDevices { Devices = { new ComponentDevice { ComponentID = "159" } } }
            });

            Assert.True(info.SoftwareComponentHasComponentID("159"));
            Assert.False(info.SoftwareComponentHasComponentID("160"));
            Assert.False(new ComponentInfo(new SoftwareComponent()).SoftwareComponentHasComponentID("159"));
        }
    }
}
