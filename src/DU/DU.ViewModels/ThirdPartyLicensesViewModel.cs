/*
 * Supplies the third-party license text from a text file embedded in the assembly.
 */
using Torritix.Clarity.MVVM;
using Torritix.DU.ViewModels.Interface;
using System.Reflection;
using System.IO;


namespace Torritix.DU.ViewModels
{
    public class ThirdPartyLicensesViewModel : ViewModel,
                                               IThirdPartyLicensesViewModel
    {
        public string LicenseText
        {
            get
            {
                // The file is read again on every get. The resource name is built from the
                // namespace of the entry point's declaring type. If no resource has that name, the
                // stream is null and StreamReader throws.
                var assembly = Assembly.GetExecutingAssembly();
                var resourceNamespace = assembly.EntryPoint.DeclaringType.Namespace;
                using (var stream = assembly
                         .GetManifestResourceStream($"{resourceNamespace}.Resources.TextFiles.ThirdPartyLicenses.txt"))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
