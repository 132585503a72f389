// Stand-in for the Asimov Windows management services: WMI queries through System.Management.
using System;
using System.Linq;
using System.Management;

namespace Torritix.Asimov.WindowsManagement
{
    /// <summary>Win32_ComputerSystem.</summary>
    public interface IComputerSystem
    {
        ComputerSystemModel Get();
    }

    /// <summary>Win32_BIOS.</summary>
    public interface IWin32_BIOS
    {
        Win32_BIOSModel Get();
    }

    /// <summary>Win32_OperatingSystem.</summary>
    public interface IWin32_OperatingSystem
    {
        Win32_OperatingSystemModel Get();

        void Reboot();
    }

    /// <summary>Win32_SystemEnclosure.</summary>
    public interface IWin32_SystemEnclosure
    {
        Win32_SystemEnclosureModel[] Get();
    }

    /// <summary>The computer system.</summary>
    public class ComputerSystemModel
    {
        /// <summary>Model name.</summary>
        public string Model { get; set; }
    }

    /// <summary>The BIOS.</summary>
    public class Win32_BIOSModel
    {
        /// <summary>Serial number (service tag).</summary>
        public string SerialNumber { get; set; }

        /// <summary>BIOS version.</summary>
        public string SMBIOSBIOSVersion { get; set; }
    }

    /// <summary>The operating system.</summary>
    public class Win32_OperatingSystemModel
    {
        /// <summary>Name.</summary>
        public string Caption { get; set; }

        /// <summary>Architecture, such as 64-bit.</summary>
        public string OSArchitecture { get; set; }

        /// <summary>Version.</summary>
        public string Version { get; set; }
    }

    /// <summary>A system enclosure.</summary>
    public class Win32_SystemEnclosureModel
    {
        /// <summary>Chassis types of the enclosure.</summary>
        public ushort[] ChassisTypes { get; set; }
    }

    /// <summary>
    /// Answers the Windows management interfaces from WMI.
    /// </summary>
    internal sealed class WmiService : IComputerSystem, IWin32_BIOS, IWin32_OperatingSystem, IWin32_SystemEnclosure, IDisposable
    {
        internal static ManagementObject[] Query(string wmiClass)
        {
            ManagementScope scope = new ManagementScope(@"root\cimv2", new ConnectionOptions { EnablePrivileges = true });
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT * FROM " + wmiClass)))
            {
                return searcher.Get().Cast<ManagementObject>().ToArray();
            }
        }

        ComputerSystemModel IComputerSystem.Get()
        {
            ManagementObject system = Query("Win32_ComputerSystem").First();
            return new ComputerSystemModel { Model = (string)system["Model"] };
        }

        Win32_BIOSModel IWin32_BIOS.Get()
        {
            ManagementObject bios = Query("Win32_BIOS").First();
            return new Win32_BIOSModel { SerialNumber = (string)bios["SerialNumber"], SMBIOSBIOSVersion = (string)bios["SMBIOSBIOSVersion"] };
        }

        Win32_OperatingSystemModel IWin32_OperatingSystem.Get()
        {
            ManagementObject os = Query("Win32_OperatingSystem").First();
            return new Win32_OperatingSystemModel { Caption = (string)os["Caption"], OSArchitecture = (string)os["OSArchitecture"], Version = (string)os["Version"] };
        }

        void IWin32_OperatingSystem.Reboot()
        {
            uint result = (uint)Query("Win32_OperatingSystem").First().InvokeMethod("Reboot", null);
            if (result != 0)
            {
                throw new InvalidOperationException("Win32_OperatingSystem.Reboot returned " + result);
            }
        }

        Win32_SystemEnclosureModel[] IWin32_SystemEnclosure.Get()
        {
            return Query("Win32_SystemEnclosure").Select(enclosure => new Win32_SystemEnclosureModel { ChassisTypes = (ushort[])enclosure["ChassisTypes"] }).ToArray();
        }

        public void Dispose()
        {
        }
    }
}

namespace Torritix.Asimov.ServiceShell.Core
{
    using Torritix.Asimov.WindowsManagement;

    /// <summary>
    /// Hands out the service factories by name.
    /// </summary>
    public static class ServiceFactoryPool
    {
        private static readonly ServiceFactory _principal = new ServiceFactory();

        /// <summary>
        /// Returns the factory of the named services ("WindowsManagement.Principal").
        /// </summary>
        public static ServiceFactory Get(string name)
        {
            return _principal;
        }
    }

    /// <summary>
    /// Creates the Windows management services.
    /// </summary>
    public class ServiceFactory
    {
        /// <summary>
        /// Creates a service of the interface T; dispose the result when done.
        /// </summary>
        public IDisposable Create<T>(out T service)
        {
            WmiService wmi = new WmiService();
            service = (T)(object)wmi;
            return wmi;
        }
    }
}
