/*
 * Presents a SoftwareComponent for display by wrapping it and deriving the name, version, update
 * type and urgency from its fields. Flags and dependency links are set from outside through the
 * settable properties. Most getters read the wrapped component directly, so they need a non-null
 * component. Only SoftwareComponentHasComponentID checks for null.
 */
using Torritix.Asimov.UserSettings.Configuration;
using Torritix.GUI.Core.Constants;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    public class ComponentInfo
    {
        private SoftwareComponent _component;

        public bool IsInventoryComponent { get; set; }

        public DependencyTreeNode Dependency { get; set; }

        public bool HasDependency { get; set; }

        public bool IsDependency { get; set; }

        public bool RequiresRebootToContinue { get; set; }

        public bool IsDockUpdate { get; set; }

        public bool IsSelfUpdatePackage { get; set; }

        public Constants.FilterApplicableModes SystemApplicability { get; set; }

        public ComponentInfo PrerequisiteFor { get; set; }

        /// <summary>
        /// The constructor replaces this list with the component's own list when a component is
        /// given.
        /// </summary>
        public List<ISVDataReport> ISVDataReports = new List<ISVDataReport>();

        public string ReleaseID
        {
            get
            {
                return _component.ReleaseID ?? string.Empty;
            }
        }

        public string Name
        {
            get
            {
                // With no display name, falls back to the manifest file name without its
                // extension; for example, a path ending in Foo.xml gives "Foo".
                if (string.IsNullOrEmpty(_component.Name.Display.Value))
                {
                    return Path.GetFileNameWithoutExtension(_component.ManifestPath);
                }
                else
                {
                    // Strips version suffixes from the display name. The versions are inserted
                    // into the patterns unescaped, so a "." in them matches any character. Example
                    // with TorritixVersion "A01" and VendorVersion "1.2.3": "Audio Driver, A01,
                    // 1.2.3" becomes "Audio Driver, 1.2.3" here, and the third pattern then
                    // reduces it to "Audio Driver".
                    string name = Regex.Replace(_component.Name.Display.Value, string.Format(",\\s*{0}", _component.TorritixVersion), string.Empty);
                    // Also removes a vendor version preceded by "v" or "v" plus one character, in
                    // any case; for example ", V1.2.3".
                    name = Regex.Replace(name, string.Format(",\\s*(v|v.){0}", _component.VendorVersion), string.Empty, RegexOptions.IgnoreCase);
                    name = Regex.Replace(name, string.Format(",\\s*{0}", _component.VendorVersion), string.Empty);
                    return name.Trim();
                }
            }
        }

        public string Date
        {
            get
            {
                return _component.ReleaseDate ?? string.Empty;
            }
        }

        public string Version
        {
            get
            {
                return _component.VendorVersion ?? string.Empty;
            }
        }

        public ComponentISVCertifications ISVCertifications { get; set; }

        public bool SoftwareComponentHasComponentID(string componentID)
        {
            if (_component == null || _component.SupportedDevices == null || _component.SupportedDevices.Devices == null)
                return false;

            // Compares each device's ComponentID exactly and with case.
            return _component.SupportedDevices.Devices.Any(d => d.ComponentID == componentID);
        }

        public string DisplayVersion
        {
            get
            {
                string torritixVer = string.IsNullOrEmpty(_component.TorritixVersion) ? string.Empty : _component.TorritixVersion;
                string vendVer = string.IsNullOrEmpty(_component.VendorVersion) ? string.Empty : _component.VendorVersion;

                // If both versions exist and differ, gives "A01 (1.2.3)". If neither exists, gives
                // "NA". If only the Torritix version exists, gives that. Otherwise gives the
                // vendor version, which covers equal versions.
                if (torritixVer != vendVer && torritixVer.Length > 0 && vendVer.Length > 0)
                {
                    return string.Format("{0} ({1})", torritixVer, vendVer);
                }
                if (torritixVer.Length == 0 && vendVer.Length == 0)
                {
                    return "NA";
                }
                if (vendVer.Length == 0)
                {
                    return torritixVer;
                }
                return vendVer;
            }
        }

        public string DisplayUpdateType
        {
            get
            {
                return _component.ComponentType.Display.Value ?? string.Empty;
            }
        }

        public ComponentUpdateType UpdateType
        {
            get
            {
                // Upper-cases the display type before matching, so "Patch/Upgrade" maps to
                // PatchOrUpgrade. Any unlisted text maps to Unknown.
                var upper = DisplayUpdateType.ToUpper();
                switch (upper)
                {
                    case "APPLICATION":
                        return ComponentUpdateType.Application;
                    case "DRIVER":
                        return ComponentUpdateType.Driver;
                    case "FIRMWARE":
                        return ComponentUpdateType.Firmware;
                    case "BIOS":
                        return ComponentUpdateType.BIOS;
                    case "PATCH/UPGRADE":
                        return ComponentUpdateType.PatchOrUpgrade;
                    case "UTILITY":
                        return ComponentUpdateType.Utility;
                    default:
                        return ComponentUpdateType.Unknown;
                }
            }
        }

        public string DisplayUrgency
        {
            get
            {
                return Urgency.ToString();
            }
        }

        public ComponentUrgencyType Urgency
        {
            get
            {
                if (string.IsNullOrEmpty(_component.Criticality.Value))
                {
                    return ComponentUrgencyType.Unknown;
                }

                // Maps "1" to Urgent, "2" to Recommended and "4" to Required. "3" and any other
                // code map to Unknown.
                switch (_component.Criticality.Value)
                {
                    case "2":
                        return ComponentUrgencyType.Recommended;
                    case "1":
                        return ComponentUrgencyType.Urgent;
                    case "3":
                        return ComponentUrgencyType.Unknown;
                    case "4":
                        return ComponentUrgencyType.Required;
                    default:
                        return ComponentUrgencyType.Unknown;
                }
            }
        }

        public string Description
        {
            get
            {
                return _component.Description.Display.Value ?? string.Empty;
            }
        }

        public string Category
        {
            get
            {
                return _component.Category.Display ?? string.Empty;
            }
        }

        public string FilePath
        {
            get
            {
                return _component.FilePath ?? string.Empty;
            }
        }

        public string FileSize
        {
            get
            {
                // Gives DownloadSize as plain digits with no unit.
                return DownloadSize.ToString();
            }
        }

        public long DownloadSize
        {
            get
            {
                return _component.Size;
            }
        }

        public SoftwareComponent SoftwareComponent { get { return _component; } }

        public ComponentInfo()
        {
        }

        /// <summary>
        /// Takes the component's certification and report objects by reference. A null component
        /// leaves both at their defaults.
        /// </summary>
        public ComponentInfo(SoftwareComponent component)
        {
            _component = component;
            if (component != null)
            {
                ISVCertifications = component.ISVCertifications;
                ISVDataReports = component.ISVDataReports;
            }
        }

        public override string ToString()
        {
            // Combines ReleaseID, the cleaned name and DisplayVersion, as in "ID Name (A01
            // (1.2.3))".
            return string.Format("{0} {1} ({2})", ReleaseID, Name, DisplayVersion);
        }
    }
}
