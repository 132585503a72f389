using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Torritix.GUI.Core.Extensions;

namespace Torritix.DU.ViewModels.Interface
{
    /// <summary>
    /// This defines System Details View Model interface 
    /// </summary>
    public interface ISystemDetailsViewModel : IViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// The DetailListing property gets/sets the list of System Details entries.
        /// </summary>
        List<SystemDetailsEntryItem> DetailListing
        {
            // List<T> raises no collection-change events, so bound views see new entries only when
            // the whole list is reassigned.
            get;
            set;
        }

        /// <summary>
        /// Name of the column to sort.
        /// </summary>
        string SortColumn
        {
            // Used together with SortDirection. A single direction applies to every row.
            get;
            set;
        }

        /// <summary>
        /// Direction of the sorting (All rows are sorted in the same direction.
        /// </summary>
        ListSortDirection SortDirection
        {
            get;
            set;
        }

        /// <summary>
        /// Command that handles System Details Export command.
        /// </summary>
        ICommand ExportCommand
        {
            get;
        }
        #region Command properties

        /// <summary>
        /// Gets a value indicating whether the System Details is available.
        /// </summary>
        bool IsSystemDetailAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether the ViewModel is fetching the system information asynchronously.
        /// </summary>
        bool IsLoading { get; }

        #endregion

        void GetInventoryData();
    }
}
