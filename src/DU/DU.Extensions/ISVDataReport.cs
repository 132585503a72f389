/*
 * Holds values from the inventory collector for one component id, used in ISV reporting. The
 * constructor takes version, name and then package version, which is a different order from the
 * fields. Callers must pass arguments in the parameter order, or values land in the wrong fields.
 */
namespace Torritix.DU.Extensions
{
    public class ISVDataReport
    {
        public string ComponentIDForReport = string.Empty;
        public string PackageVersionFromInventoryCollector = string.Empty;
        public string VersionFromInventoryCollector = string.Empty;
        public string NameFromInventoryCollector = string.Empty;
        
        public ISVDataReport(string componentIDForReport, string versionFromInventoryCollector, string nameFromInventoryCollector, string packageVersionFromInventoryCollector)
        {
          ComponentIDForReport = componentIDForReport;
          PackageVersionFromInventoryCollector = packageVersionFromInventoryCollector;
          VersionFromInventoryCollector = versionFromInventoryCollector;
         NameFromInventoryCollector = nameFromInventoryCollector;
        }
    }
}
