// Stand-in for the GUI.Core extensions: the system details entry and resource lookups.
using System.Windows;

namespace Torritix.GUI.Core.Extensions
{
    /// <summary>
    /// One row of the system details list; exported as XML.
    /// </summary>
    public class SystemDetailsEntryItem
    {
        /// <summary>Kind of component.</summary>
        public string ComponentType { get; set; }

        /// <summary>PCI device id.</summary>
        public string Device { get; set; }

        /// <summary>Name shown.</summary>
        public string Display { get; set; }

        /// <summary>Version installed.</summary>
        public string Version { get; set; }

        /// <summary>Hardware id of an ACPI device.</summary>
        public string HardwareID { get; set; }

        /// <summary>Service tag of a component.</summary>
        public string ServiceTag { get; set; }

        /// <summary>Package family name of an application.</summary>
        public string PackageFamilyName { get; set; }

        /// <summary>Extension id.</summary>
        public string ExtensionID { get; set; }

        /// <summary>Software component class id.</summary>
        public string SoftwareComponentClassID { get; set; }
    }

    /// <summary>
    /// Looks up typed resources of an application.
    /// </summary>
    public static class ResourceLookUps
    {
        /// <summary>
        /// Returns the application's resource under the key.
        /// </summary>
        public static T LoadResource<T>(string key, Application app)
        {
            return (T)app.FindResource(key);
        }
    }
}
