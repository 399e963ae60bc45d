// Stand-in for Visual Studio, which can't run here: the shell's managed service provider.
using System;
using System.Runtime.InteropServices;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Microsoft.VisualStudio.Shell
{
    /// <summary>
    /// Turns the services of an OLE service provider into managed objects.
    /// </summary>
    public class ServiceProvider : IServiceProvider, IDisposable
    {
        private static Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");

        private IOleServiceProvider oleServiceProvider;

        public ServiceProvider(IOleServiceProvider oleServiceProvider)
        {
            this.oleServiceProvider = oleServiceProvider;
        }

        /// <summary>
        /// Asks the OLE provider for the service under serviceType's GUID; null when it serves none.
        /// </summary>
        public object GetService(Type serviceType)
        {
            Guid service = serviceType.GUID;

            IntPtr unknown;

            if (oleServiceProvider.QueryService(ref service, ref IID_IUnknown, out unknown) < 0 || unknown == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                return Marshal.GetObjectForIUnknown(unknown);
            }
            finally
            {
                Marshal.Release(unknown);
            }
        }

        public void Dispose()
        {
            oleServiceProvider = null;
        }
    }
}
