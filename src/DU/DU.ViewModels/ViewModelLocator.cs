/*
 * Builds a Unity container by scanning this assembly for view-model classes and mapping each to
 * its view-model interface. Lazy properties then resolve each interface once and cache the result.
 * Registration finishes in the constructor, so every property can resolve as soon as the locator
 * exists.
 */
using Torritix.DU.ViewModels.Interface;
using Unity;
using System;
using System.Linq;
using System.Reflection;

namespace Torritix.DU.ViewModels
{
    public sealed class ViewModelLocator
    {
        private readonly UnityContainer _Container = null;

        private IMainViewModel _MainViewModel = null;
        public IMainViewModel MainViewModel
        {
            get
            {
                // The first read resolves from the container and stores the instance. Later reads
                // return that stored object and skip the container.
                return (_MainViewModel != null) ? _MainViewModel : (_MainViewModel = _Container.Resolve<IMainViewModel>());
            }
        }

        private ISideBarViewModel _SideBarViewModel = null;
        public ISideBarViewModel SideBarViewModel
        {
            get
            {
                return (_SideBarViewModel != null) ? _SideBarViewModel : (_SideBarViewModel = _Container.Resolve<ISideBarViewModel>());
            }
        }

        private IUpdateViewModel _UpdateViewModel = null;
        public IUpdateViewModel UpdateViewModel
        {
            get
            {
                return (_UpdateViewModel != null) ? _UpdateViewModel : (_UpdateViewModel = _Container.Resolve<IUpdateViewModel>());
            }
        }

        private ISystemDetailsViewModel _SystemDetailsViewModel = null;
        public ISystemDetailsViewModel SystemDetailsViewModel
        {
            get
            {
                return (_SystemDetailsViewModel != null) ? _SystemDetailsViewModel : (_SystemDetailsViewModel= _Container.Resolve<ISystemDetailsViewModel>());
            }
        }
        private IToastResultViewModel _ToastResultViewModel = null;
        public IToastResultViewModel ToastResultViewModel
        {
            get
            {
                return (_ToastResultViewModel != null) ? _ToastResultViewModel : (_ToastResultViewModel = _Container.Resolve<IToastResultViewModel>());
            }
        }

        private IThirdPartyLicensesViewModel _ThirdPartyLicensesViewModel = null;
        public IThirdPartyLicensesViewModel ThirdPartyLicensesViewModel
        {
            get
            {
                return (_ThirdPartyLicensesViewModel != null) ? _ThirdPartyLicensesViewModel : (_ThirdPartyLicensesViewModel = _Container.Resolve<IThirdPartyLicensesViewModel>());
            }
        }

        public ViewModelLocator()
        {
            _Container = new UnityContainer();

            var strRootNamespace = this.GetType().Namespace;

            // Selects classes whose namespace equals this class's namespace exactly, so classes in
            // sub-namespaces such as .Mock are skipped, and that implement IViewModel directly or
            // through another interface. The interface registered is the one implemented interface
            // that itself extends IViewModel. Single throws if a class has none or more than one.
            // For example, a class implementing IMainViewModel, which extends IViewModel, maps
            // IMainViewModel to that class.
            var objViewModelAndImplementation = from objItem in this.GetType().GetTypeInfo().Assembly.DefinedTypes
                                                where objItem.Namespace == strRootNamespace
                                                && objItem.IsClass == true
                                                && objItem.ImplementedInterfaces.Any(objSubItem => objSubItem == typeof(IViewModel)) == true
                                                select new { InterfaceType = objItem.ImplementedInterfaces.Single(objSubItem => objSubItem.GetTypeInfo().ImplementedInterfaces.Any(objSubSubItem => objSubSubItem == typeof(IViewModel))), ClassType = objItem.AsType() };
            foreach (var objViewModelAndImplemnation in objViewModelAndImplementation)
            {
                // Registered with Unity's default transient lifetime. Sharing comes only from the
                // caching in the properties, which holds one instance per locator.
                _Container.RegisterType(objViewModelAndImplemnation.InterfaceType, objViewModelAndImplemnation.ClassType);
            }
        }
    }
}
