/*
 * View-model contract exposing read-only license text, with property-change notification.
 */
using System.ComponentModel;

namespace Torritix.DU.ViewModels.Interface
{
    public interface IThirdPartyLicensesViewModel : IViewModel, INotifyPropertyChanged
    {
        string LicenseText
        {
            get;
        }

    }
}
