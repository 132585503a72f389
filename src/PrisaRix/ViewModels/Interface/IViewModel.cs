namespace Torritix.DU.ViewModels.Interface
{
    /// <summary>
    /// Marks the view model interfaces that the ViewModelLocator registers.
    /// </summary>
    public interface IViewModel
    {
    }
}
