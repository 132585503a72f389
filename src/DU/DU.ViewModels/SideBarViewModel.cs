/*
 * Builds the side bar's system summary and its feedback link when constructed. It reads model,
 * BIOS, operating system and enclosure data from four management-service queries, sorts the
 * machine into a SystemType, and loads the last check and install dates from an update client. The
 * feedback values are then URL-escaped into a link template. Construction order matters:
 * SetFeedbackLinkValues reads the fields that GetSystemDetails fills in. GetHistory is called
 * separately and parses the update history XML into LogEntry objects.
 */
using Torritix.Asimov.Logger;
using Torritix.Asimov.UpdateClient;
using Torritix.Asimov.WindowsManagement;
using Torritix.Clarity.MVVM;
using Torritix.DU.ViewModels.Interface;
using Torritix.GUI.Core.Constants;
using Torritix.GUI.Core.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

namespace Torritix.DU.ViewModels
{

    /// <summary>
    /// Provides data and methods for SideBarView UI.
    /// </summary>
    public class SideBarViewModel : ViewModel, ISideBarViewModel
    {
        #region Private Variables

        /// <summary>
        /// One static logger is shared by every instance of the view model.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(SideBarViewModel));

        /// <summary>
        /// Unanchored, so it matches anywhere in the model name; GetSystemType applies it with
        /// IgnoreCase, so letter case does not matter.
        /// </summary>
        private const string REGEX_TABLET = @"(venue.*pro.*)";

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the Model Name of the system.
        /// </summary>
        public string ModelName { get; protected set; }

        /// <summary>
        /// Gets the Service Tag of the system.
        /// </summary>
        public string ServiceTag { get; protected set; }

        /// <summary>
        /// Gets the Last Check Date.
        /// </summary>
        public DateTime LastCheckForUpdates { get; protected set; }

        /// <summary>
        /// Gets the Last Install Updates date.
        /// </summary>
        public DateTime LastInstallUpdates { get; protected set; }

        /// <summary>
        /// Gets the SystemType.
        /// </summary>      
        public SystemType SystemType { get; protected set; }

        /// <summary>
        /// Gets or sets the AppLanguageId.
        /// </summary>
        protected int AppLanguageId { get; set; }

        /// <summary>
        /// Gets or sets the Application version.
        /// </summary>
        protected string Version { get; set; }

        /// <summary>
        /// Gets or sets the Model Name.
        /// </summary>
        protected string ModelValue { get; set; }

        /// <summary>
        /// Gets or sets the ServiceTag value.
        /// </summary>
        protected string Svctag { get; set; }

        /// <summary>
        /// Gets or sets the BIOS version.
        /// </summary>
        protected string Bios { get; set; }

        /// <summary>
        /// Gets or sets the OsInfo.
        /// </summary>
        protected string OsInfo { get; set; }

        /// <summary>
        /// Gets or sets the OSLanguageSetting.
        /// </summary>
        protected string OsLanguageSetting { get; set; }

        /// <summary>
        /// Gets or sets the Feedback Url.
        /// </summary>
        protected string FeedbackLinkUrl { get; set; }

        /// <summary>
        /// Gets the Feedback Command.
        /// </summary>
        public ICommand FeedbackCommand
        {
            get
            {
                // The command is created on the first get and reused afterwards, so the view
                // always binds to one instance.
                if (_feedbackLinkCommand == null)
                {
                    _feedbackLinkCommand = new DelegateCommand(DoLaunchFeedback, CanLaunchFeedback, true);
                }
                return _feedbackLinkCommand;
            }
        }

        /// <summary>
        /// Gets or sets IsLinksEnabled to activate or deactivate the links.
        /// </summary>
        public bool IsLinksEnabled
        {
            get { return _isLinksEnabled; }
            set { SetProperty(ref _isLinksEnabled, value); }
        }
        /// <summary>
        /// Links start enabled until something sets this to false.
        /// </summary>
        private bool _isLinksEnabled = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of <see cref="SideBarViewModel"/> class.
        /// </summary>
        public SideBarViewModel()
        {
            _logger.Info(@"SideBarViewModel Initialized");
            // System details must be loaded first, because SetFeedbackLinkValues reads ModelName,
            // ServiceTag, Bios and OsInfo.
            GetSystemDetails();
            RefreshLastCheckDate();
            RefreshLastUpdateDate();
            // Runs last. It overwrites Bios and OsInfo with their URL-escaped forms, so from here
            // on those properties hold escaped text.
            SetFeedbackLinkValues();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the System Details.
        /// </summary>
        private void GetSystemDetails()
        {
            _logger.Info(@"Get System Details");
            // Starts at the enum's default value. That value is kept if no enclosure reports a
            // chassis type defined in SystemChassisType.
            SystemChassisType systemChassisType = new SystemChassisType();

            ComputerSystemModel computerSystemModel = GetComputerSystemModelDetails();

            // A null result leaves ModelName null, which later makes the SystemType step be
            // skipped.
            if (computerSystemModel != null)
            {
                _logger.Info(@"ComputerSystemModel is not null");
                ModelName = computerSystemModel.Model;
                _logger.Info(@"Model Name: " + ModelName);
            }
            else
            {
                _logger.Info(@"ComputerSystemModel is null");
            }

            Win32_BIOSModel win32BIOSModel = GetWin32BIOSModelDetails();

            if (win32BIOSModel != null)
            {
                _logger.Info(@"Win32BIOSModel is not null");
                // Bios is stored raw here and escaped later by SetFeedbackLinkValues.
                ServiceTag = win32BIOSModel.SerialNumber;
                Bios = win32BIOSModel.SMBIOSBIOSVersion;
                _logger.Info(@"Serial Number: " + ServiceTag);
            }
            else
            {
                _logger.Info(@"Win32BIOSModel is null");
            }

            Win32_OperatingSystemModel win32OperatingSystemModel = GetWin32OperatingSystemModelDetails();

            if (win32OperatingSystemModel != null)
            {
                _logger.Info(@"Win32OperatingSystemModel is not null");
                // Caption, architecture and version are joined with single spaces. A missing part
                // leaves an extra space, because string.Format writes null as empty.
                OsInfo = string.Format(@"{0} {1} {2}", win32OperatingSystemModel.Caption, win32OperatingSystemModel.OSArchitecture, win32OperatingSystemModel.Version);
                _logger.Info(@"Operating System Info: " + OsInfo);
            }
            else
            {
                _logger.Info(@"Win32OperatingSystemModel is null");
            }

            Win32_SystemEnclosureModel[] win32SystemEnclosureModels = GetWin32SystemEnclosureModelDetails();

            if (win32SystemEnclosureModels != null)
            {
                _logger.Info(@"Win32SystemEnclosureModel is not null");
                // Every chassis value of every enclosure is visited, and the last defined one
                // wins. For values [a, b, c] where only a and b are defined members, b is kept.
                foreach (var win32SystemEnclosureModel in win32SystemEnclosureModels)
                {
                    foreach (var chassisType in win32SystemEnclosureModel.ChassisTypes)
                    {
                        // Values not defined in the enum are skipped, so an unknown chassis code
                        // never overwrites an earlier known one.
                        if (Enum.IsDefined(typeof(SystemChassisType), (int)chassisType))
                        {
                            systemChassisType = (SystemChassisType)chassisType;
                        }
                    }
                }
                _logger.Info(@"System Chassis Type: " + systemChassisType.ToString());
            }
            else
            {
                _logger.Info(@"Win32SystemEnclosureModel is null");
            }

            try
            {
                // With no model name, GetSystemType is not called and SystemType keeps its default
                // enum value, not Notebook.
                if (!String.IsNullOrEmpty(ModelName))
                {
                    _logger.Info(@"Model Name: " + ModelName + @"System Chassis Type: " + systemChassisType.ToString());
                    SystemType = GetSystemType(ModelName, systemChassisType);
                    _logger.Info(@"System Type: " + SystemType.ToString());
                }
            }
            catch (Exception ex)
            {
                _logger.Error(@"Error Occurred while getting SystemType.", ex);
            }
        }

        /// <summary>
        /// Get System Type
        /// </summary>
        /// <param name="modelName"></param>
        /// <param name="systemChassisType"></param>
        /// <returns></returns>
        private SystemType GetSystemType(string modelName, SystemChassisType systemChassisType)
        {
            _logger.Info(@"Model Name: " + modelName);
            // Notebook is the fallback result for any chassis type the switch does not list.
            SystemType systemType = SystemType.Notebook;

            if (!String.IsNullOrEmpty(modelName))
            {
                // The name check runs before the chassis switch. A model name matching
                // REGEX_TABLET returns Tablet whatever chassis type was reported.
                if (Regex.IsMatch(modelName, REGEX_TABLET, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
                {
                    systemType = SystemType.Tablet;
                    return systemType;
                }

                // Several chassis types map to one SystemType. Portable and laptop give Notebook;
                // mini tower, tower and space-saving give Tower; desktop and low-profile desktop
                // give Desktop.
                switch (systemChassisType)
                {
                    case SystemChassisType.PORTABLE:
                    case SystemChassisType.LAPTOP:
                        systemType = SystemType.Notebook;
                        break;
                    case SystemChassisType.MINI_TOWER:
                    case SystemChassisType.TOWER:
                    case SystemChassisType.SPACE_SAVING:
                        systemType = SystemType.Tower;
                        break;
                    case SystemChassisType.ALL_IN_ONE:
                        systemType = SystemType.AllInOne;
                        break;
                    case SystemChassisType.DESKTOP:
                    case SystemChassisType.LOW_PROFILE_DESKTOP:
                        systemType = SystemType.Desktop;
                        break;
                    // This also covers the default chassis value that GetSystemDetails keeps when
                    // no enclosure reports a defined type.
                    default:
                        systemType = SystemType.Notebook;
                        break;
                }
            }

            _logger.Info(@"Result of System Type: " + systemType.ToString());
            return systemType;
        }

        /// <summary>
        /// Gets the list of log entries.
        /// </summary>
        /// <returns></returns>
        public List<LogEntry> GetHistory()
        {
            _logger.Info(@"Entering GetHistory()");
            // The list is returned even when loading fails. It then holds only the entries parsed
            // before the exception, and is empty if the failure came first.
            List<LogEntry> list = new List<LogEntry>();
            try
            {
                string xmlHistoryContent = string.Empty;
                // The history stream is read inside the client callback and copied into
                // xmlHistoryContent, so parsing happens after the client call returns.
                new Torritix.App.Core.ServiceAccessor.InstanceHandler(App.AppInfo).ExecuteClient(T =>
                {
                    using (Stream stream = T.GetUpdateHistory())
                    {
                        // The history stream is decoded as UTF-16 (Encoding.Unicode), so the
                        // service must write it in that encoding.
                        using (StreamReader reader = new StreamReader(stream, Encoding.Unicode))
                        {
                            xmlHistoryContent = reader.ReadToEnd();
                        }
                    }
                }, false);

                // Expects a LogEntries root with LogEntry children. Empty content or a different
                // root throws, is caught below, and an empty list is returned.
                IEnumerable<XElement> logs = from history in XDocument.Parse(xmlHistoryContent).Element("LogEntries").Elements("LogEntry")
                                             select history;

                foreach (XElement log in logs)
                {
                    string logLevelString = (string)log.Element("level");

                    if (logLevelString == null)
                    {
                        logLevelString = string.Empty;
                    }

                    LogLevel logLevel;
                    // The match is exact and case-sensitive against the enum names. Any other
                    // text, or a missing level element, ends up as Failed.
                    if (logLevelString == LogLevel.Success.ToString())
                    {
                        logLevel = LogLevel.Success;
                    }
                    else if (logLevelString == LogLevel.Failed.ToString())
                    {
                        logLevel = LogLevel.Failed;
                    }
                    else
                    {
                        logLevel = LogLevel.Failed;
                    }

                    DateTime timestamp;
                    // If the timestamp is missing or unparsable, TryParse leaves timestamp at
                    // DateTime.MinValue and the entry is still added.
                    DateTime.TryParse((string)log.Element("timestamp"), out timestamp);

                    // A missing source or message element gives null, because the explicit string
                    // cast of a null XElement returns null.
                    LogEntry updateHistory =
                        new LogEntry()
                        {
                            Level = logLevel,
                            Timestamp = timestamp,
                            Source = (string)log.Element("source"),
                            Message = (string)log.Element("message"),
                            Data = Torritix.GUI.Core.Converters.XmlToDictionaryConverter.XElementToDictionaryString(log.Element("data"))
                        };
                    list.Add(updateHistory);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(@"Error Occurred.", ex);
            }

            return list;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// RefreshLastCheckDate.
        /// </summary>
        private void RefreshLastCheckDate()
        {
            try
            {
                using (UpdateClient client = new UpdateClient(App.AppInfo))
                {
                    // Each refresh opens its own UpdateClient and disposes it as soon as the date
                    // is read.
                    LastCheckForUpdates = client.GetLastCheck();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                // DateTime.MaxValue marks a failed read, so consumers must treat it as "unknown"
                // rather than as a real date.
                LastCheckForUpdates = DateTime.MaxValue;
            }
        }

        /// <summary>
        /// RefreshLastUpdateDate.
        /// </summary>
        private void RefreshLastUpdateDate()
        {
            try
            {
                using (UpdateClient client = new UpdateClient(App.AppInfo))
                {
                    LastInstallUpdates = client.GetLastUpdate();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                // DateTime.MaxValue is the same failure marker as in RefreshLastCheckDate.
                LastInstallUpdates = DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Set the values to support feedback link
        /// </summary>
        private void SetFeedbackLinkValues()
        {
            try
            {
                string versionString = string.Empty;
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                versionString = string.Format("{0}.{1}.{2}", version.Major.ToString(), version.Minor.ToString(), version.Build.ToString());

                // The feedback language id comes from the application's resources under
                // localFeedbackLanguageId, not from the current culture.
                AppLanguageId = ResourceLookUps.LoadResource<int>("localFeedbackLanguageId", System.Windows.Application.Current);

                Version = EncodeLinkValue(versionString);
                // ModelName and ServiceTag stay raw for display. Their escaped copies go into
                // ModelValue and Svctag.
                ModelValue = EncodeLinkValue(ModelName);
                Svctag = EncodeLinkValue(ServiceTag);
                Bios = EncodeLinkValue(Bios);
                OsInfo = EncodeLinkValue(OsInfo);
                // The UI culture name, for example "en-US", is sent as the OS language value.
                OsLanguageSetting = EncodeLinkValue(Thread.CurrentThread.CurrentUICulture.Name);

                // One of two templates is chosen by the App flag; the two differ only in the
                // application name.
                string url = App.IsCyberel ? "https://ips-invite.iperceptions.com/webValidator.aspx?sdfc=YOUR_SURVEY_ID&source=YOUR_SOURCE_ID&referrer=Application&appName=Cyberel%20Update&hv1=App_Name~Cyberel%20Update&lid={0}&hv2=App_Version~{1}&hv3=System_Model~{2}&hv4=Service_Tag~{3}&hv5=BIOS_Revision~{4}&hv6=OS_Version~{5}&hv7=OS_Language~{6}" : "https://ips-invite.iperceptions.com/webValidator.aspx?sdfc=YOUR_SURVEY_ID&source=YOUR_SOURCE_ID&referrer=Application&appName=Torritix%20Update&hv1=App_Name~Torritix%20Update&lid={0}&hv2=App_Version~{1}&hv3=System_Model~{2}&hv4=Service_Tag~{3}&hv5=BIOS_Revision~{4}&hv6=OS_Version~{5}&hv7=OS_Language~{6}";
                // Placeholders {0} to {6} take language id, version, model, service tag, BIOS, OS
                // info and OS language in that order, so these arguments must keep that order.
                FeedbackLinkUrl = string.Format(url, AppLanguageId, Version, ModelValue, Svctag, Bios, OsInfo, OsLanguageSetting);
            }
            catch (Exception ex)
            {
                // The collected values are attached to the exception before logging. Depending on
                // where the failure happened, some may still be raw or null.
                ex.Data.Add(@"LanguageId", AppLanguageId.ToString());
                ex.Data.Add(@"AppVersion", Version);
                ex.Data.Add(@"Model", ModelValue);
                ex.Data.Add(@"ServiceTag", Svctag);
                ex.Data.Add(@"BiosVersion", Bios);
                ex.Data.Add(@"OsInfo", OsInfo);
                ex.Data.Add(@"OsLanguage", OsLanguageSetting);

                _logger.Error(@"Error Occurred.", ex);
            }

        }

        private string EncodeLinkValue(string value)
        {
            // Null, empty or whitespace-only input becomes the literal "NULL". Other input is
            // trimmed and escaped, so " A 1 " becomes "A%201".
            if (String.IsNullOrEmpty(value) || String.IsNullOrEmpty(value.Trim()))
            {
                return "NULL";
            }
            return Uri.EscapeDataString(value.Trim());
        }

        private ComputerSystemModel GetComputerSystemModelDetails()
        {
            _logger.Info(@"Entering GetComputerSystemModelDetails method");
            ComputerSystemModel computerSystemModel = null;

            try
            {
                // Each of these four helpers queries the WindowsManagement.Principal service
                // factory with FixedRetry. They return the model the service gives back, or null
                // if an exception escapes.
                new Torritix.App.Core.ServiceAccessor.ServiceHandler<IComputerSystem>(Torritix.Asimov.ServiceShell.Core.ServiceFactoryPool.Get("WindowsManagement.Principal")).ExecuteCommand(
                            T =>
                            {
                                computerSystemModel = T.Get();
                            },
                            Torritix.App.Core.ServiceAccessor.RetryType.FixedRetry);

                // This can still be null if the service itself returned null.
                return computerSystemModel;
            }
            catch (Exception ex)
            {
                _logger.Error(@"Error Occurred in GetComputerSystemModelDetails method.", ex);
                return null;
            }
        }

        private Win32_BIOSModel GetWin32BIOSModelDetails()
        {
            _logger.Info(@"Entering GetWin32BIOSModelDetails method");
            Win32_BIOSModel win32BIOSModel = null;

            try
            {
                // The same query pattern is used for the BIOS record; callers read SerialNumber
                // and SMBIOSBIOSVersion from it.
                new Torritix.App.Core.ServiceAccessor.ServiceHandler<IWin32_BIOS>(Torritix.Asimov.ServiceShell.Core.ServiceFactoryPool.Get("WindowsManagement.Principal")).ExecuteCommand(
                            T =>
                            {
                                win32BIOSModel = T.Get();
                            },
                            Torritix.App.Core.ServiceAccessor.RetryType.FixedRetry);

                return win32BIOSModel;
            }
            catch (Exception ex)
            {
                _logger.Error(@"Error Occurred in GetWin32BIOSModelDetails method.", ex);
                return null;
            }
        }

        private Win32_OperatingSystemModel GetWin32OperatingSystemModelDetails()
        {
            _logger.Info(@"Entering GetWin32OperatingSystemModelDetails method");
            Win32_OperatingSystemModel win32OperatingSystemModel = null;

            try
            {
                // The same query pattern is used for the operating system record.
                new Torritix.App.Core.ServiceAccessor.ServiceHandler<IWin32_OperatingSystem>(Torritix.Asimov.ServiceShell.Core.ServiceFactoryPool.Get("WindowsManagement.Principal")).ExecuteCommand(
                            T =>
                            {
                                win32OperatingSystemModel = T.Get();
                            },
                            Torritix.App.Core.ServiceAccessor.RetryType.FixedRetry);

                return win32OperatingSystemModel;
            }
            catch (Exception ex)
            {
                _logger.Error(@"Error Occurred in GetWin32OperatingSystemModelDetails method.", ex);
                return null;
            }
        }

        private Win32_SystemEnclosureModel[] GetWin32SystemEnclosureModelDetails()
        {
            _logger.Info(@"Entering GetWin32SystemEnclosureModelDetails method");
            Win32_SystemEnclosureModel[] win32SystemEnclosureModel = null;

            try
            {
                // Returns an array because a machine may report more than one enclosure;
                // GetSystemDetails scans all of them.
                new Torritix.App.Core.ServiceAccessor.ServiceHandler<IWin32_SystemEnclosure>(Torritix.Asimov.ServiceShell.Core.ServiceFactoryPool.Get("WindowsManagement.Principal")).ExecuteCommand(
                            T =>
                            {
                                win32SystemEnclosureModel = T.Get();
                            },
                            Torritix.App.Core.ServiceAccessor.RetryType.FixedRetry);

                return win32SystemEnclosureModel;
            }
            catch (Exception ex)
            {
                _logger.Error(@"Error Occurred in GetWin32SystemEnclosureModelDetails method.", ex);
                return null;
            }
        }

        /// <summary>
        /// Checks if it is safe to launch feedback
        /// </summary>
        /// <returns></returns>
        private bool CanLaunchFeedback()
        {
            // Feedback is unavailable while the update view model reports an update operation in
            // progress.
            return !App.Current.ViewModelLocator.UpdateViewModel.IsUpdateOperationInProgress;
        }

        /// <summary>
        /// Launch feedback
        /// </summary>
        private void DoLaunchFeedback()
        {
            // Clears the unattended flag before opening the link.
            App.IsRunningUnattended = false;
            try
            {
                // UseShellExecute hands the URL to the shell, so it opens in the system's default
                // handler for the link. A null URL, left by a failed SetFeedbackLinkValues, ends
                // in the catch below.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(FeedbackLinkUrl) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // The URL is attached to the exception so the log shows which link failed to open.
                ex.Data.Add(@"URL", FeedbackLinkUrl);
                _logger.Error(@"Exception Occurred.", ex);
            }
        }       

        #endregion

        #region Private Fields 

        /// <summary>
        /// Backing field for FeedbackCommand; it stays null until the property is first read.
        /// </summary>
        private DelegateCommand _feedbackLinkCommand;

        #endregion
    }
}
