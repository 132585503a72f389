/*
 * Design-time system-details view model filled with seven fixed entries: one operating system, one
 * BIOS and five drivers.
 */
using Torritix.GUI.Core.Extensions;
using System.Collections.Generic;

namespace Torritix.DU.ViewModels.Mock
{
    public sealed class SystemDetailsViewModelMock : SystemDetailsViewModel
    {
        public SystemDetailsViewModelMock()
            : base()
        {
            var objEntryItems = new List<SystemDetailsEntryItem>();
            objEntryItems.Add(new SystemDetailsEntryItem { ComponentType = "Operating System", Device = "", Display = "Microsoft Windows 10 Enterprise (x64)", Version = "10.0" });
            objEntryItems.Add(new SystemDetailsEntryItem { ComponentType = "BIOS", Device = "", Display = "BIOS", Version = "A08" });
            objEntryItems.Add(new SystemDetailsEntryItem { ComponentType = "Driver", Device = "8C02", Display = "Standard SATA AHCI Controller Driver", Version = "10.0.15063.0" });
            objEntryItems.Add(new SystemDetailsEntryItem { ComponentType = "Driver", Device = "8168", Display = "Realtek PCIe GBE Family Controller Driver", Version = "9.1.406.2015" });
            objEntryItems.Add(new SystemDetailsEntryItem { ComponentType = "Driver", Device = "0402", Display = "Intel(R) HD Graphics Driver", Version = "10.18.15.4248" });
            objEntryItems.Add(new SystemDetailsEntryItem { ComponentType = "Driver", Device = "8C20", Display = "High Definition Audio Controller Driver", Version = "10.0.15063.0" });
            objEntryItems.Add(new SystemDetailsEntryItem { ComponentType = "Driver", Device = "8C31", Display = "Intel(R) USB 3.0 extensible Host Controller - 1.0 (Microsoft) Driver", Version = "10.0.15063.0" });

            // Assigned after the base constructor runs, so these entries replace whatever the base
            // set.
            DetailListing = objEntryItems;
        }
    }
}
