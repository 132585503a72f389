// Stand-in for the Torritix update service and its client: an in-process service that offers the packages of a catalog file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Torritix.Asimov.FrameworkCore;
using Torritix.Asimov.Update;
using Torritix.Asimov.WindowsManagement;

namespace Torritix.Asimov.UpdateClient
{
    /// <summary>
    /// The application that talks to the update service.
    /// </summary>
    public class AppInfo
    {
        /// <summary>Creates the description of the named application.</summary>
        public AppInfo(string name)
        {
            Name = name;
        }

        /// <summary>Name of the application; owner of the operations it starts.</summary>
        public string Name { get; }
    }

    /// <summary>
    /// Client of the update service.
    /// </summary>
    public class UpdateClient : IDisposable
    {
        private readonly AppInfo _appInfo;

        /// <summary>Connects the application to the service.</summary>
        public UpdateClient(AppInfo appInfo)
        {
            _appInfo = appInfo;
        }

        /// <summary>When updates were last checked for; DateTime.MinValue if never.</summary>
        public DateTime GetLastCheck()
        {
            return UpdateService.ReadTime("lastCheck");
        }

        /// <summary>When updates were last applied; DateTime.MinValue if never.</summary>
        public DateTime GetLastUpdate()
        {
            return UpdateService.ReadTime("lastUpdate");
        }

        /// <summary>The update history as UTF-16 XML: LogEntries of LogEntry (level, timestamp, source, message, data).</summary>
        public Stream GetUpdateHistory()
        {
            return new MemoryStream(Encoding.Unicode.GetBytes(UpdateService.LoadState().Element("LogEntries").ToString()));
        }

        /// <summary>Asks the running operation to stop: an install ends after the package being installed, the others with UpdateOperationCancellationException.</summary>
        public void CancelCurrentOperation()
        {
            UpdateService.Current?.Cancellation.Cancel();
        }

        /// <summary>The request of the running operation, or null.</summary>
        public object GetCurrentOperationRequest()
        {
            return UpdateService.Current?.Request;
        }

        /// <summary>Collects the operating system and devices of the system.</summary>
        public Task<InventoryData> GetInventoryDataAsync(CancellationToken cancelToken, IProgress<OperationProgress> progress)
        {
            return UpdateService.Run("GetInventoryData", _appInfo, null, progress, cancelToken, UpdateService.CollectInventory);
        }

        /// <summary>Checks the catalog for the packages that apply to the system and are not installed yet.</summary>
        public Task<ExtendedApplicableUpdatesData> GetApplicableUpdatesDataAsync(CancellationToken cancelToken, IProgress<OperationProgress> progress,
            object catalogs = null, object filter = null, object inventory = null, object options = null)
        {
            return UpdateService.Run("GetApplicableUpdatesData", _appInfo, null, progress, cancelToken, UpdateService.CheckForUpdates);
        }

        /// <summary>Downloads the packages.</summary>
        public Task<UpdatesDownloadResult> DownloadUpdatesAsync(List<PrisaRixPackageInfo> packages, CancellationToken cancelToken, IProgress<OperationProgress> progress)
        {
            return UpdateService.Run("DownloadUpdates", _appInfo, null, progress, cancelToken, operation =>
            {
                UpdateService.Download(operation, packages);
                return new UpdatesDownloadResult();
            });
        }

        /// <summary>Downloads and installs the packages.</summary>
        public Task<ExtendedUpdatesApplyResult> ApplyUpdatesAsync(List<PrisaRixPackageInfo> packages, CancellationToken cancelToken, bool autoReboot,
            IProgress<OperationProgress> progress, bool skipSignatureCheck = false)
        {
            UpdatesApplyRequest request = new UpdatesApplyRequest { ApplicationName = _appInfo.Name, UpdateComponents = packages, RebootConsent = autoReboot };
            return UpdateService.Run("ApplyUpdates", _appInfo, request, progress, cancelToken, operation => UpdateService.Apply(operation, packages));
        }

        /// <summary>Waits for the running operation, reporting its progress, and returns its result; default when none runs.</summary>
        public async Task<T> MonitorCurrentOperationProgressAsync<T>(IProgress<OperationProgress> progress, CancellationToken cancelToken) where T : class
        {
            UpdateService.Operation operation = UpdateService.Current;
            if (operation == null)
            {
                return default(T);
            }
            operation.Listen(progress);
            return (T)(object)await operation.Completion.ConfigureAwait(false);
        }

        /// <summary>Disconnects from the service.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The in-process update service: one operation at a time. The catalog file is the environment
    /// variable PRISARIX_CATALOG, else catalog.xml beside the program; the times and the history are
    /// kept in %LOCALAPPDATA%\PrisaRix\UpdateService.xml.
    /// </summary>
    internal static class UpdateService
    {
        private const int StepMilliseconds = 300;
        private static readonly object _sync = new object();

        internal static Operation Current { get; private set; }

        private static string StatePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrisaRix", "UpdateService.xml"); }
        }

        internal static Task<T> Run<T>(string name, AppInfo owner, object request, IProgress<OperationProgress> progress, CancellationToken cancelToken, Func<Operation, T> work)
            where T : OperationResult
        {
            Operation operation = new Operation(name, owner.Name, request);
            lock (_sync)
            {
                if (Current != null)
                {
                    throw new ServiceBusyException("The update service is busy with " + Current.Name + ".");
                }
                Current = operation;
            }

            operation.Listen(progress);
            cancelToken.Register(operation.Cancellation.Cancel);
            operation.Completion = Task.Run<OperationResult>(() =>
            {
                try
                {
                    return work(operation);
                }
                finally
                {
                    lock (_sync)
                    {
                        Current = null;
                    }
                }
            });
            return Typed<T>(operation.Completion);
        }

        private static async Task<T> Typed<T>(Task<OperationResult> completion) where T : OperationResult
        {
            return (T)await completion.ConfigureAwait(false);
        }

        internal static ExtendedApplicableUpdatesData CheckForUpdates(Operation operation)
        {
            operation.Step(new OperationProgress { Stage = ProgressStage.Initializing });
            operation.Step(new OperationProgress { Stage = ProgressStage.Scanning, Completion = 0.3f });

            List<PrisaRixPackageInfo> packages;
            try
            {
                packages = ReadCatalog();
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is System.Xml.XmlException
                || exception is FormatException || exception is ArgumentNullException)
            {
                return new ExtendedApplicableUpdatesData(ExtendedApplicableUpdatesData.ScanReturnCodes.ALL_CATALOGS_FAILED, null);
            }

            HashSet<string> installed = new HashSet<string>(LoadState().Element("LogEntries").Elements("LogEntry").Select(entry => entry.Element("data"))
                .Where(data => data != null && ((string)data.Element("result") == nameof(ExtensibleApplyResultCode.SUCCESS)
                    || (string)data.Element("result") == nameof(ExtensibleApplyResultCode.REBOOT_REQUIRED)))
                .Select(data => (string)data.Element("releaseId") + " " + (string)data.Element("version")));
            packages.RemoveAll(package => installed.Contains(package.ReleaseId + " " + package.VendorVersion));

            operation.Step(new OperationProgress { Stage = ProgressStage.Determining, Completion = 1f });
            SaveState(state => state.SetAttributeValue("lastCheck", DateTime.Now.ToString("o")));
            return new ExtendedApplicableUpdatesData(ExtendedApplicableUpdatesData.ScanReturnCodes.SUCCESS, packages);
        }

        internal static void Download(Operation operation, List<PrisaRixPackageInfo> packages)
        {
            long total = packages.Sum(package => package.FileSize);
            long downloaded = 0;
            for (int index = 0; index < packages.Count; index++)
            {
                downloaded += packages[index].FileSize;
                operation.Step(new OperationProgress
                {
                    Stage = ProgressStage.Downloading,
                    CurrentItem = index + 1,
                    TotalItem = packages.Count,
                    ItemName = packages[index].Name,
                    BytesDownloaded = downloaded,
                    TotalBytesToDownload = total,
                    StageCompletion = total == 0 ? 1f : (float)downloaded / total,
                    Completion = total == 0 ? 0.5f : 0.5f * downloaded / total
                });
            }
        }

        internal static ExtendedUpdatesApplyResult Apply(Operation operation, List<PrisaRixPackageInfo> packages)
        {
            Download(operation, packages);
            operation.Step(new OperationProgress { Stage = ProgressStage.InstallPrepare, Completion = 0.5f, TotalItem = packages.Count });

            ExtendedUpdatesApplyResult result = new ExtendedUpdatesApplyResult();
            for (int index = 0; index < packages.Count; index++)
            {
                PrisaRixPackageInfo package = packages[index];
                operation.Report(new OperationProgress
                {
                    Stage = ProgressStage.Installing,
                    CurrentItem = index + 1,
                    TotalItem = packages.Count,
                    ItemName = package.Name,
                    StageCompletion = (float)(index + 1) / packages.Count,
                    Completion = 0.5f + 0.5f * (index + 1) / packages.Count
                });
                operation.Work();
                bool reboot = package.IsRebootRequiredToContinue || package.ComponentType == ComponentType.Bios;
                result.UpdateComponentApplyResultList.Add(new ExtensibleUpdateComponentApplyResult
                {
                    Code = reboot ? ExtensibleApplyResultCode.REBOOT_REQUIRED : ExtensibleApplyResultCode.SUCCESS,
                    UpdateComponent = package
                });

                // A cancel while installing lets the package being installed finish and installs none of the rest.
                if (operation.Cancellation.IsCancellationRequested)
                {
                    operation.Report(new OperationProgress { Stage = ProgressStage.Installing, IsCancellationRequested = true, CurrentItem = index + 1, TotalItem = packages.Count });
                    break;
                }
            }
            RecordApplied(operation.Owner, result.UpdateComponentApplyResultList);
            return result;
        }

        private static void RecordApplied(string owner, List<ExtensibleUpdateComponentApplyResult> results)
        {
            if (results.Count == 0)
            {
                return;
            }
            string now = DateTime.Now.ToString("o");
            SaveState(state =>
            {
                state.SetAttributeValue("lastUpdate", now);
                if (results.Any(applied => applied.Code == ExtensibleApplyResultCode.REBOOT_REQUIRED))
                {
                    state.SetAttributeValue("rebootPending", now);
                }
                state.Element("LogEntries").Add(results.Select(applied => new XElement("LogEntry",
                    new XElement("level", "Success"),
                    new XElement("timestamp", now),
                    new XElement("source", owner),
                    new XElement("message", applied.UpdateComponent.Name + " was installed."),
                    new XElement("data",
                        new XElement("releaseId", applied.UpdateComponent.ReleaseId),
                        new XElement("version", applied.UpdateComponent.VendorVersion),
                        new XElement("result", applied.Code)))));
            });
        }

        internal static InventoryData CollectInventory(Operation operation)
        {
            operation.Step(new OperationProgress { Stage = ProgressStage.Scanning });
            Inventory inventory = new Inventory();

            var os = WmiService.Query("Win32_OperatingSystem").First();
            inventory.OperatingSystem = new InventoryOperatingSystem
            {
                Version = (string)os["Version"],
                SpVersion = Convert.ToInt32(os["ServicePackMajorVersion"], CultureInfo.InvariantCulture) > 0 ? Convert.ToString(os["ServicePackMajorVersion"], CultureInfo.InvariantCulture) : null,
                Architecture = (string)os["OSArchitecture"]
            };

            var bios = WmiService.Query("Win32_BIOS").First();
            InventoryComponentDevice biosDevice = new InventoryComponentDevice { Description = "BIOS", ServiceTag = (string)bios["SerialNumber"] };
            biosDevice.Application.Add(new InventoryApplication { ComponentType = "BIOS", PackageVersion = "0", Version = (string)bios["SMBIOSBIOSVersion"] });
            inventory.DeviceList.Add(biosDevice);

            foreach (var driver in WmiService.Query("Win32_PnPSignedDriver"))
            {
                operation.ThrowIfCanceled();
                string deviceId = (string)driver["DeviceID"] ?? string.Empty;
                InventoryDevice device;
                if (deviceId.StartsWith("PCI\\", StringComparison.OrdinalIgnoreCase))
                {
                    int dev = deviceId.IndexOf("DEV_", StringComparison.OrdinalIgnoreCase);
                    device = new InventoryPciDevice { DeviceId = dev < 0 ? deviceId : deviceId.Substring(dev + 4, Math.Min(4, deviceId.Length - dev - 4)) };
                }
                else if (deviceId.StartsWith("ACPI\\", StringComparison.OrdinalIgnoreCase))
                {
                    device = new InventoryAcpiPnpDevice { HardwareId = deviceId };
                }
                else
                {
                    continue;
                }
                device.Description = (string)driver["DeviceName"];
                device.Application.Add(new InventoryApplication { ComponentType = "Driver", PackageVersion = "0", Version = (string)driver["DriverVersion"] });
                inventory.DeviceList.Add(device);
            }
            return new InventoryData { Inventory = inventory };
        }

        private static List<PrisaRixPackageInfo> ReadCatalog()
        {
            string path = Environment.GetEnvironmentVariable("PRISARIX_CATALOG");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(AppContext.BaseDirectory, "catalog.xml");
            }

            return XElement.Load(path).Elements("Package").Select(package => new PrisaRixPackageInfo
            {
                Identifier = Guid.Parse((string)package.Attribute("Identifier")),
                ReleaseId = (string)package.Attribute("ReleaseId"),
                Name = (string)package.Attribute("Name"),
                Description = (string)package.Attribute("Description") ?? string.Empty,
                VendorVersion = (string)package.Attribute("VendorVersion"),
                TorritixVersion = (string)package.Attribute("TorritixVersion"),
                ReleaseDate = (string)package.Attribute("ReleaseDate"),
                File = (string)package.Attribute("File"),
                FileSize = (long?)package.Attribute("FileSize") ?? 0,
                Criticality = (int?)package.Attribute("Criticality") ?? 3,
                ComponentType = TypeOf((string)package.Attribute("ComponentType")),
                Category = TypeOf((string)package.Attribute("Category")),
                Dependencies = new PackageDependencies { Requires = Guids(package, "Requires"), RequiredBy = Guids(package, "RequiredBy") },
                IsDockUpdate = (bool?)package.Attribute("IsDockUpdate") ?? false,
                IsRebootRequiredToContinue = (bool?)package.Attribute("IsRebootRequiredToContinue") ?? false,
                IsInventoryComponent = (bool?)package.Attribute("IsInventoryComponent") ?? true,
                SharedModules = Words(package, "SharedModules").ToList()
            }).ToList();
        }

        private static ComponentType TypeOf(string name)
        {
            return string.Equals(name, ComponentType.Bios.Name, StringComparison.OrdinalIgnoreCase) ? ComponentType.Bios : new ComponentType(name ?? string.Empty, name ?? string.Empty);
        }

        private static IEnumerable<string> Words(XElement package, string attribute)
        {
            return ((string)package.Attribute(attribute) ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static List<Guid> Guids(XElement package, string attribute)
        {
            return Words(package, attribute).Select(Guid.Parse).ToList();
        }

        internal static XElement LoadState()
        {
            return File.Exists(StatePath) ? XElement.Load(StatePath) : new XElement("UpdateService", new XElement("LogEntries"));
        }

        private static void SaveState(Action<XElement> change)
        {
            lock (_sync)
            {
                XElement state = LoadState();
                change(state);
                Directory.CreateDirectory(Path.GetDirectoryName(StatePath));
                state.Save(StatePath);
            }
        }

        internal static DateTime ReadTime(string attribute)
        {
            return (DateTime?)LoadState().Attribute(attribute) ?? DateTime.MinValue;
        }

        internal static bool IsRebootPending()
        {
            DateTime bootTime = DateTime.Now - TimeSpan.FromMilliseconds(Environment.TickCount64);
            return ReadTime("rebootPending") > bootTime;
        }

        /// <summary>
        /// A running operation: its owner, request, progress listeners and cancellation.
        /// </summary>
        internal sealed class Operation
        {
            private readonly List<IProgress<OperationProgress>> _listeners = new List<IProgress<OperationProgress>>();

            internal Operation(string name, string owner, object request)
            {
                Name = name;
                Owner = owner;
                Request = request;
            }

            internal string Name { get; }

            internal string Owner { get; }

            internal object Request { get; }

            internal CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();

            internal Task<OperationResult> Completion { get; set; }

            internal void Listen(IProgress<OperationProgress> progress)
            {
                if (progress != null)
                {
                    lock (_listeners)
                    {
                        _listeners.Add(progress);
                    }
                }
            }

            internal void ThrowIfCanceled()
            {
                if (Cancellation.IsCancellationRequested)
                {
                    throw new UpdateOperationCancellationException();
                }
            }

            /// <summary>Reports the progress to every listener, then works for one step.</summary>
            internal void Step(OperationProgress progress)
            {
                ThrowIfCanceled();
                Report(progress);
                Work();
                ThrowIfCanceled();
            }

            /// <summary>Reports the progress to every listener.</summary>
            internal void Report(OperationProgress progress)
            {
                lock (_listeners)
                {
                    _listeners.ForEach(listener => listener.Report(progress));
                }
            }

            /// <summary>Works for one step, or until cancellation is asked for.</summary>
            internal void Work()
            {
                Cancellation.Token.WaitHandle.WaitOne(StepMilliseconds);
            }
        }
    }
}
