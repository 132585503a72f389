using System.ComponentModel;

namespace Torritix.DU.ViewModels.Interface
{
    public interface IToastResultViewModel : IViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// The Toast Name.
        /// </summary>
        string ToastName
        {
            get;
            set;
        }

        /// <summary>
        /// The Toast Command Id
        /// </summary>
        string CommandId
        {
            get;
            set;
        }

        /// <summary>
        /// The number of updates.
        /// </summary>
        int UpdateCount
        {
            get;
        }

        /// <summary>
        /// Download and Install are the two toast actions. ToastResult reports which one applies as
        /// a bool.
        /// </summary>
        bool CanCreateToast();

        void Download();

        void Install();
        /// <summary>
        /// The Toast result is Install or Download.
        /// </summary>
        bool ToastResult
        {
            get;
        }
    }
}
