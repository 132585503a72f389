// Stand-in for the Asimov update model: packages, progress, results and inventory of the update service.
using System;
using System.Collections.Generic;
using Torritix.Asimov.FrameworkCore;

namespace Torritix.Asimov.Update
{
    /// <summary>
    /// Stages of an update service operation.
    /// </summary>
    public enum ProgressStage
    {
        Initializing,
        LiveUpdate,
        Scanning,
        Determining,
        Downloading,
        InstallPrepare,
        Installing
    }

    /// <summary>
    /// Progress of an update service operation.
    /// </summary>
    public class OperationProgress
    {
        /// <summary>Stage reached.</summary>
        public ProgressStage Stage { get; internal set; }

        /// <summary>Completion of the whole operation, 0 to 1.</summary>
        public float Completion { get; internal set; }

        /// <summary>Completion of the stage, 0 to 1.</summary>
        public float StageCompletion { get; internal set; }

        /// <summary>Number of the item being worked on.</summary>
        public int CurrentItem { get; internal set; }

        /// <summary>Number of items.</summary>
        public int TotalItem { get; internal set; }

        /// <summary>Bytes downloaded so far.</summary>
        public long BytesDownloaded { get; internal set; }

        /// <summary>Bytes to download in all.</summary>
        public long TotalBytesToDownload { get; internal set; }

        /// <summary>Name of the item being worked on.</summary>
        public string ItemName { get; internal set; }

        /// <summary>Whether cancellation was asked for.</summary>
        public bool IsCancellationRequested { get; internal set; }

        /// <summary>Whether the operation was canceled.</summary>
        public bool IsCanceled { get; internal set; }

        /// <summary>Whether the operation failed.</summary>
        public bool IsFaulted { get; internal set; }
    }

    /// <summary>
    /// Kind (or category) of a package: a display name and its value.
    /// </summary>
    public class ComponentType
    {
        internal ComponentType(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>The BIOS type.</summary>
        public static ComponentType Bios { get; } = new ComponentType("BIOS", "BIOS");

        /// <summary>Display name.</summary>
        public string Name { get; }

        /// <summary>Value.</summary>
        public string Value { get; }
    }

    /// <summary>
    /// The packages a package requires and the ones that require it.
    /// </summary>
    public class PackageDependencies
    {
        /// <summary>Packages that require this one.</summary>
        public List<Guid> RequiredBy { get; internal set; }

        /// <summary>Packages this one requires.</summary>
        public List<Guid> Requires { get; internal set; }
    }

    /// <summary>
    /// An update package offered by the service.
    /// </summary>
    public class PrisaRixPackageInfo
    {
        /// <summary>Identifier.</summary>
        public Guid Identifier { get; internal set; }

        /// <summary>Release id, as used by the support site.</summary>
        public string ReleaseId { get; internal set; }

        /// <summary>Name.</summary>
        public string Name { get; internal set; }

        /// <summary>Description.</summary>
        public string Description { get; internal set; }

        /// <summary>Vendor's version.</summary>
        public string VendorVersion { get; internal set; }

        /// <summary>Torritix's version.</summary>
        public string TorritixVersion { get; internal set; }

        /// <summary>Release date.</summary>
        public string ReleaseDate { get; internal set; }

        /// <summary>Package file.</summary>
        public string File { get; internal set; }

        /// <summary>Size of the package file in bytes.</summary>
        public long FileSize { get; internal set; }

        /// <summary>Urgency: 1 urgent, 2 recommended, 3 optional, 4 required.</summary>
        public int Criticality { get; internal set; }

        /// <summary>Kind of update.</summary>
        public ComponentType ComponentType { get; internal set; }

        /// <summary>Category.</summary>
        public ComponentType Category { get; internal set; }

        /// <summary>Dependencies.</summary>
        public PackageDependencies Dependencies { get; internal set; }

        /// <summary>Whether it updates a dock.</summary>
        public bool IsDockUpdate { get; internal set; }

        /// <summary>Whether a restart is needed before the next package.</summary>
        public bool IsRebootRequiredToContinue { get; internal set; }

        /// <summary>Whether it applies to this system.</summary>
        public bool IsInventoryComponent { get; internal set; }

        /// <summary>Modules shared with the client.</summary>
        public List<string> SharedModules { get; internal set; }
    }

    /// <summary>
    /// Result of an update service operation.
    /// </summary>
    public class OperationResult
    {
    }

    /// <summary>
    /// Result of a check for updates.
    /// </summary>
    public class ExtendedApplicableUpdatesData : OperationResult
    {
        private readonly ScanReturnCodes _returnCode;

        internal ExtendedApplicableUpdatesData(ScanReturnCodes returnCode, List<PrisaRixPackageInfo> updates)
        {
            _returnCode = returnCode;
            PdkUpdates = updates;
        }

        /// <summary>How the scan ended.</summary>
        public enum ScanReturnCodes
        {
            SUCCESS,
            SERVICETAG_NOT_FOUND,
            NO_UPDATES_FOR_SYSTEM,
            CATALOG_NOT_APPLICABLE_TO_SYSTEM,
            COLLECTION_FAILED,
            ALL_CATALOGS_FAILED
        }

        /// <summary>Further findings of the scan.</summary>
        [Flags]
        public enum AuxiliaryScanCodes
        {
            NETWORKING_ERROR = 1,
            SECURITY_CHECK_FAILED = 2,
            FIPS_IN_USE = 4
        }

        /// <summary>The packages offered.</summary>
        public List<PrisaRixPackageInfo> PdkUpdates { get; }

        /// <summary>How the scan ended.</summary>
        public ScanReturnCodes GetReturnCode()
        {
            return _returnCode;
        }

        /// <summary>Tells whether any of the flags was found; the stand-in service reads a local catalog and makes none of these checks.</summary>
        public bool TestAnyAuxiliaryFlags(AuxiliaryScanCodes flags)
        {
            return false;
        }
    }

    /// <summary>
    /// Result of applying updates.
    /// </summary>
    public class ExtendedUpdatesApplyResult : OperationResult
    {
        /// <summary>Result of each package.</summary>
        public List<ExtensibleUpdateComponentApplyResult> UpdateComponentApplyResultList { get; } = new List<ExtensibleUpdateComponentApplyResult>();
    }

    /// <summary>
    /// Result of applying one package.
    /// </summary>
    public class ExtensibleUpdateComponentApplyResult
    {
        /// <summary>How it ended.</summary>
        public ExtensibleApplyResultCode Code { get; internal set; }

        /// <summary>The package.</summary>
        public PrisaRixPackageInfo UpdateComponent { get; internal set; }
    }

    /// <summary>
    /// How applying a package ended.
    /// </summary>
    public enum ExtensibleApplyResultCode
    {
        SUCCESS,
        REBOOT_REQUIRED,
        SELF_AND_CHAINED_PENDING
    }

    /// <summary>
    /// Classifies an apply result code.
    /// </summary>
    public class ApplyResultCodeUnit
    {
        private readonly ExtensibleApplyResultCode _code;

        /// <summary>Creates the unit for the code.</summary>
        public ApplyResultCodeUnit(ExtensibleApplyResultCode code)
        {
            _code = code;
        }

        /// <summary>Whether the code tells of a failure.</summary>
        public bool IsFailed
        {
            get
            {
                return _code != ExtensibleApplyResultCode.SUCCESS
                    && _code != ExtensibleApplyResultCode.REBOOT_REQUIRED
                    && _code != ExtensibleApplyResultCode.SELF_AND_CHAINED_PENDING;
            }
        }
    }

    /// <summary>
    /// Result of downloading updates.
    /// </summary>
    public class UpdatesDownloadResult : OperationResult
    {
    }

    /// <summary>
    /// The request of a running apply operation.
    /// </summary>
    public class UpdatesApplyRequest
    {
        /// <summary>The packages to apply.</summary>
        public List<PrisaRixPackageInfo> UpdateComponents { get; internal set; }

        /// <summary>Whether the user agreed to an automatic restart.</summary>
        public bool RebootConsent { get; internal set; }

        /// <summary>The application that asked.</summary>
        public string ApplicationName { get; internal set; }
    }

    /// <summary>
    /// Outcome of a download.
    /// </summary>
    public enum DownloadStatusValue
    {
        Error
    }

    /// <summary>
    /// Outcome of a download, with its message and code.
    /// </summary>
    public class DownloadStatus
    {
        private readonly DownloadStatusValue _value;
        private readonly string _message;
        private readonly int _code;

        /// <summary>Creates the status.</summary>
        public DownloadStatus(DownloadStatusValue value, string message, int code)
        {
            _value = value;
            _message = message;
            _code = code;
        }
    }

    /// <summary>
    /// Progress of a download.
    /// </summary>
    public class DownloadProgress
    {
        /// <summary>Creates the progress.</summary>
        public DownloadProgress(int currentDownloads, int totalDownloads, long downloadedBytes, long totalBytes)
        {
            CurrentDownloads = currentDownloads;
            TotalDownloads = totalDownloads;
            DownloadedBytes = downloadedBytes;
            TotalBytes = totalBytes;
        }

        /// <summary>Number of the download in progress.</summary>
        public int CurrentDownloads { get; }

        /// <summary>Number of downloads.</summary>
        public int TotalDownloads { get; }

        /// <summary>Bytes downloaded so far.</summary>
        public long DownloadedBytes { get; }

        /// <summary>Bytes to download in all.</summary>
        public long TotalBytes { get; }
    }

    /// <summary>
    /// Thrown when the running operation was canceled.
    /// </summary>
    public class UpdateOperationCancellationException : Exception
    {
        /// <summary>Creates the exception.</summary>
        public UpdateOperationCancellationException()
            : base("The update operation was canceled.")
        {
        }
    }

    /// <summary>
    /// Thrown when a download from the network failed.
    /// </summary>
    public class RemoteDownloadException : Exception
    {
        /// <summary>
        /// Tells whether the exception, or one it wraps, is a RemoteDownloadException, and gives its message.
        /// </summary>
        public static bool IsRemoteDownloadException(Exception ex, out string internalUrl)
        {
            RemoteDownloadException found = ExceptionUtility.Find<RemoteDownloadException>(ex);
            internalUrl = found?.Message;
            return found != null;
        }
    }

    /// <summary>
    /// The inventory of the system.
    /// </summary>
    public class InventoryData : OperationResult
    {
        /// <summary>The inventory.</summary>
        public Inventory Inventory { get; internal set; }
    }

    /// <summary>
    /// Operating system and devices of the system.
    /// </summary>
    public class Inventory
    {
        /// <summary>The operating system.</summary>
        public InventoryOperatingSystem OperatingSystem { get; internal set; }

        /// <summary>The devices.</summary>
        public List<InventoryDevice> DeviceList { get; } = new List<InventoryDevice>();
    }

    /// <summary>
    /// The operating system.
    /// </summary>
    public class InventoryOperatingSystem
    {
        /// <summary>Version.</summary>
        public string Version { get; internal set; }

        /// <summary>Service pack version.</summary>
        public string SpVersion { get; internal set; }

        /// <summary>Architecture.</summary>
        public string Architecture { get; internal set; }
    }

    /// <summary>
    /// Software installed for a device.
    /// </summary>
    public class InventoryApplication
    {
        /// <summary>Kind of software, such as Driver or BIOS.</summary>
        public string ComponentType { get; internal set; }

        /// <summary>Version of its package, "0" when unknown.</summary>
        public string PackageVersion { get; internal set; }

        /// <summary>Version.</summary>
        public string Version { get; internal set; }
    }

    /// <summary>
    /// A device of the system.
    /// </summary>
    public class InventoryDevice
    {
        /// <summary>Software installed for it.</summary>
        public List<InventoryApplication> Application { get; } = new List<InventoryApplication>();

        /// <summary>Description.</summary>
        public string Description { get; internal set; }
    }

    /// <summary>A PCI device.</summary>
    public class InventoryPciDevice : InventoryDevice
    {
        /// <summary>Device id.</summary>
        public string DeviceId { get; internal set; }
    }

    /// <summary>An ACPI or plug and play device.</summary>
    public class InventoryAcpiPnpDevice : InventoryDevice
    {
        /// <summary>Hardware id.</summary>
        public string HardwareId { get; internal set; }
    }

    /// <summary>A system component, such as the BIOS.</summary>
    public class InventoryComponentDevice : InventoryDevice
    {
        /// <summary>Service tag.</summary>
        public string ServiceTag { get; internal set; }
    }

    /// <summary>An application component.</summary>
    public class InventoryApplicationComponentDevice : InventoryDevice
    {
        /// <summary>Package family name.</summary>
        public string PackageFamilyName { get; internal set; }
    }

    /// <summary>A driver extension.</summary>
    public class InventoryExtensionDevice : InventoryDevice
    {
        /// <summary>Extension id.</summary>
        public string ExtensionID { get; internal set; }
    }

    /// <summary>A software component.</summary>
    public class InventorySoftwareComponentDevice : InventoryDevice
    {
        /// <summary>Software component class id.</summary>
        public string SoftwareComponentClassID { get; internal set; }
    }
}
