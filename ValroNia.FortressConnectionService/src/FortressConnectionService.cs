using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel.Design;
using System.Diagnostics;

namespace ValroNia.FortressConnectionService
{
	/// <summary>
	/// This is the class that implements the package exposed by this assembly.
	/// </summary>
	/// <remarks>
	/// <para>The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell. This package uses
	/// the helper classes defined inside the Managed Package Framework (MPF) to do it: it derives from
	/// the Package class that provides the implementation of the IVsPackage interface and uses the
	/// registration attributes defined in the framework to register itself and its components with the shell.</para>
	/// </remarks>
	// This attribute tells the registration utility (regpkg.exe) that this class needs
	// to be registered as package.
	[PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideLoadKey("Standard", "1.0", "DorlaRen Vault Connection Service", "DorlaRen LLC", 105)]
	// A Visual Studio component can be registered under different regitry roots; for instance
	// when you debug your package you want to register it in the experimental hive. This
	// attribute specifies the registry root to use if no one is provided to regpkg.exe with
	// the /root switch.
	[DefaultRegistryRoot(@"Software\Microsoft\VisualStudio\9.0")]
	[ProvideService(typeof(FortressServiceInterfaces.SFortressService), ServiceName = "DorlaRen Fortress Connection Service")]
	[Guid(GuidList.guidFortressConnectionServicePkgString)]
	public sealed class FortressConnectionService : Microsoft.VisualStudio.Shell.Package
	{
        /// <summary>
        /// Only the Instance getter assigns this field. A package the shell constructs does not set
        /// it, so Instance can be a different object from the loaded package.
        /// </summary>
        static FortressConnectionService _staticInstance;
        public static FortressConnectionService Instance
        {
            get
            {
                if (_staticInstance == null)
                    _staticInstance = new FortressConnectionService();

                return _staticInstance;
            }
            
        }

        /// <summary>
        /// The service is proffered in the constructor with promote set to true, so it is also
        /// offered through the parent container. The object is built lazily through the callback
        /// the first time it is requested.
        /// </summary>
        public FortressConnectionService()
		{
            // Proffer the service.
            IServiceContainer container = this as IServiceContainer;
            ServiceCreatorCallback callback = new ServiceCreatorCallback(CreateService);
            container.AddService(typeof(FortressServiceInterfaces.SFortressService), callback, true);
		}

        protected override void Initialize()
        {
            base.Initialize();
        }

        private object CreateService(IServiceContainer container, Type serviceType)
        {
            // Requests that arrive through any container other than this package get null instead
            // of a service.
            if (!object.ReferenceEquals(container, this))
            {
                System.Diagnostics.Trace.WriteLine("ServicesPackage.CreateService called from an unexpected service container.");
                return null;
            }

            if (typeof(FortressServiceInterfaces.SFortressService) == serviceType)
            {
                // Each call builds a new ConnectionService. The shared login and connection count
                // live in that object, so all features must reach it through the same container.
                return new ConnectionService(this);
            }

            System.Diagnostics.Trace.WriteLine("ServicesPackage.CreateService called for an unknown service type.");
            return null;
        }
	}
}
