using System;
using System.ComponentModel;
using Torritix.GUI.Core.Constants;

namespace Torritix.DU.ViewModels.Interface
{
    /// <summary>
    /// This defines the SideBar View Model interface.
    /// </summary>
    public interface ISideBarViewModel : IViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the Computer's Model Name.
        /// </summary>
        string ModelName { get; }

        /// <summary>
        /// Gets the Computer's Service Tag.
        /// </summary>
        string ServiceTag { get; }

        /// <summary>
        /// Gets the Last Check for Update.
        /// </summary>
        DateTime LastCheckForUpdates { get; }

        /// <summary>
        /// Gets the Last Date that Updates were Applied.
        /// </summary>
        DateTime LastInstallUpdates { get; }

        /// <summary>
        /// Gets the Computer's System Type.
        /// </summary>
        SystemType SystemType { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the link pack is enabled.
        /// </summary>
        bool IsLinksEnabled { get; set; }
       
    }
}
