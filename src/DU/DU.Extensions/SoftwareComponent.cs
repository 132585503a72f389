using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Torritix.DU.Extensions
{
    /// <summary>
    /// Software Component class for XML serialization.
    /// </summary>
    public class SoftwareComponent : Component
    {
        #region XmlElements

        /// <summary>
        /// Component name
        /// </summary>
        [XmlElement("Name")]
        public DisplayString Name = null;

        /// <summary>
        /// Component type
        /// </summary>
        [XmlElement("ComponentType")]
        public ComponentValue ComponentType = null;

        /// <summary>
        /// Component description
        /// </summary>
        [XmlElement("Description")]
        public DisplayString Description = null;

        /// <summary>
        /// Update classification category for manageability purposes
        /// </summary>
        [XmlElement("LUCategory")]
        public ComponentValue LUCategory = null;

        /// <summary>
        /// Component category
        /// </summary>
        [XmlElement("Category")]
        public ComponentValue Category = null;

        /// <summary>
        /// Supported devices
        /// </summary>
        [XmlElement("SupportedDevices")]
        public ComponentSupportedDevices SupportedDevices = null;

        /// <summary>
        /// Supported systems
        /// </summary>
        [XmlElement("SupportedSystems")]
        public ComponentSupportedSystems SupportedSystems = null;

        /// <summary>
        /// Supported operating systems
        /// </summary>
        [XmlElement("SupportedOperatingSystems")]
        public ComponentSupportedOSs SupportedOperatingSystems = null;

        /// <summary>
        /// IMPORTANT INFORMATION section
        /// </summary>
        [XmlElement("ImportantInfo")]
        public ComponentImportantInfo ImportantInfo = null;

        /// <summary>
        /// Allows importance level of this component to be set.
        /// </summary>
        [XmlElement("Criticality")]
        public ComponentValue Criticality = null;

        /// <summary>
        /// ISV Certifications list
        /// </summary>
        [XmlElement("ISVCertifications")]
        public ComponentISVCertifications ISVCertifications = null;

#endregion

        #region XML Attributes

        /// <summary>
        /// Identifier of this component.
        /// </summary>
        [XmlAttribute("identifier")]
        public string Identifier = string.Empty;

        /// <summary>
        /// Type of the package.
        /// </summary>
        [XmlAttribute("packageType")]
        public string PackageType = string.Empty;

        #endregion
        #region XmlTags
        /// <summary>
        /// Like the other string fields, this starts as empty, not null. XmlSerializer leaves an
        /// initialized field unchanged when its element or attribute is missing, so a component
        /// without MSIID reads back as an empty string.
        /// </summary>
        [XmlElement("MSIID")]
        public string MsiID = string.Empty;
        #endregion
        /// <summary>
        /// Create a string representation of an instance of this class.
        /// </summary>
        /// <returns>
        /// A string describing this instance.
        /// </returns>
        public override string ToString()
        {
            // string.Format renders a null argument as empty text. A component deserialized
            // without a Name element still formats without throwing.
            return string.Format("{0} {1} ({2})", this.ReleaseID, this.Name, this.Identifier);
        }
        /// <summary>
        /// Indicates whether this component has to be staged after staging the dock .
        /// </summary>
        [XmlIgnore]
        public bool StagedDockComponent = false;
        /// <summary>
        /// Indicates whether this component is update for ISV Component 
        /// </summary>
        [XmlIgnore]
        public bool IsvUpdate = false;

        /// <summary>
        /// List of ISV TorritixDUPReport.xml files. This is used to pass information.
        /// about other ISV updates that were applied as part of a single ISV update.
        /// </summary>
        [XmlIgnore]
        public List<ISVDataReport> ISVDataReports = new List<ISVDataReport>();
    }

    /// <summary>
    /// Helper methods for the UpdateComponentViewModel and ComponentInfo.
    /// </summary>
    public static class UpdateComponentExtentions
    {
        /// <summary>
        /// Helper methods for converting from ComponentInfo to UpdateViewModel.
        /// </summary>
        /// <returns>List of UpdateViewModels.</returns>
        public static List<ViewModels.UpdateComponentViewModel> ToUpdateComponent(this List<ComponentInfo> components)
        {
            // Produces one view model per ComponentInfo, in the same order. An empty list gives an
            // empty result, and a null list throws NullReferenceException on ForEach.
            List<ViewModels.UpdateComponentViewModel> updates = new List<ViewModels.UpdateComponentViewModel>();
            components.ForEach(component => { updates.Add(new ViewModels.UpdateComponentViewModel(component)); });
            return updates;
        }

        /// <summary>
        /// Helper methods for converting from UpdateViewModel to ComponentInfo.
        /// </summary>
        /// <returns>List of ComponentInfo.</returns>
        public static List<ComponentInfo> ToComponentInfo(this List<ViewModels.UpdateComponentViewModel> updatesList, bool onlySelected = false)
        {
            // Both branches build a new list in the source order and leave updatesList unchanged.
            // A null updatesList makes the LINQ call throw ArgumentNullException.
            List<ComponentInfo> updates = null;
            if(onlySelected)
            {
                // IsSelected is read from the view model, so the filter has to run before Select
                // maps each entry to its Info.
                updates = updatesList.Where(update => { return update.IsSelected; })
                                     .Select(update => { return update.Info; }).ToList();
            }
            else
            {
                updates = updatesList.Select(update => { return update.Info; }).ToList();
            }
            return updates;
        }
    }

    /// <summary>
    /// Contains the results of an update operation.
    /// </summary>
    public class UpdateResult
    {
        /// <summary>
        /// Initializes a new instance of the UpdateResult class.
        /// </summary>
        /// <param name="total">Total number of selected updates.</param>
        /// <param name="succeeded">Number of provided updates that succeeded.</param>
        /// <param name="failed">Number of provided updates that failed.</param>
        /// <param name="restart">Whether a restart is required at end of update operations.</param>
        public UpdateResult(int total, int succeeded, int failed, bool restart)
        {
            // Values are stored as given, with no check that succeeded plus failed equals total.
            // AllSuccessful reads only Failed, so (total 4, succeeded 2, failed 0) still gives
            // true.
            Total = total;
            Succeeded = succeeded;
            Failed = failed;
            IsRestartRequired = restart;
        }

        /// <summary>
        /// The total number of selected updates.
        /// </summary>
        public int Total { get; private set; }

        /// <summary>
        /// The number of updates that succeeded.
        /// </summary>
        public int Succeeded { get; private set; }

        /// <summary>
        /// The number of updates that failed.
        /// </summary>
        public int Failed { get; private set; }

        /// <summary>
        /// True if a restart is required.
        /// </summary>
        public bool IsRestartRequired { get; private set; }

        /// <summary>
        /// True when all updates succeeded; otherwise false.
        /// </summary>
        public bool AllSuccessful { get { return (Failed == 0); } }
    }

    /// <summary>
    /// Delegate that declares a method that receives results from an update operation.
    /// </summary>
    /// <param name="results">Contains the package results.</param>
    public delegate void InternalUpdateCompletedCallback(InternalUpdateResults results);

    /// <summary>
    /// Delegates that declares a method that is called when a fatal error occurs while performing updates.
    /// </summary>
    /// <param name="ex">Exception with additional details of the failure.</param>
    public delegate void InternalUpdateFatalErrorCallback(Exception ex);
}
