// Stand-in for Visual Studio, which can't run here: the base class of a package that the shell loads.
using System;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using static Microsoft.VisualStudio.VSConstants;

namespace Microsoft.VisualStudio.Shell
{
    /// <summary>
    /// Keeps the site that the shell hands in and initializes the package on it.
    /// </summary>
    public abstract class Package : IVsPackage
    {
        private ServiceProvider serviceProvider;

        /// <summary>
        /// Called once the package is sited.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Gets a service from the site.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return serviceProvider.GetService(serviceType);
        }

        /// <summary>
        /// Registers the factory with the shell under the GUID of its class.
        /// </summary>
        protected void RegisterEditorFactory(IVsEditorFactory factory)
        {
            IVsRegisterEditors registerEditors = (IVsRegisterEditors)GetService(typeof(SVsRegisterEditors));

            Guid editor = factory.GetType().GUID;

            uint cookie;

            registerEditors.RegisterEditor(ref editor, factory, out cookie);
        }

        #region IVsPackage Members
        int IVsPackage.SetSite(IOleServiceProvider psp)
        {
            serviceProvider = new ServiceProvider(psp);

            Initialize();

            return S_OK;
        }

        int IVsPackage.QueryClose(out int pfCanClose) { pfCanClose = 1; return E_NOTIMPL; }
        int IVsPackage.Close() { return E_NOTIMPL; }
        int IVsPackage.GetAutomationObject(string pszPropName, out object ppDisp) { ppDisp = null; return E_NOTIMPL; }
        int IVsPackage.CreateTool(ref Guid rguidPersistenceSlot) { return E_NOTIMPL; }
        int IVsPackage.ResetDefaults(uint grfFlags) { return E_NOTIMPL; }
        int IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage) { return E_NOTIMPL; }
        #endregion
    }
}
