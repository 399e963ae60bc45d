// Stand-in for Visual Studio, which can't run here: the constants and the error helper of its shell.
using System;

namespace Microsoft.VisualStudio
{
    /// <summary>
    /// HRESULTs, item ids, editor creation flags and the logical view that the shell uses.
    /// </summary>
    public static class VSConstants
    {
        #region HRESULTs
        public const int S_OK = 0;
        public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int E_NOINTERFACE = unchecked((int)0x80004002);
        public const int VS_E_INCOMPATIBLEDOCDATA = unchecked((int)0x80041FEA);
        #endregion

        #region item ids, flags and views
        public const uint VSITEMID_NIL = 0xFFFFFFFF;
        public const uint CEF_OPENFILE = 2;
        public const uint CEF_SILENT = 4;
        public static readonly Guid LOGVIEWID_Primary = Guid.Empty;
        #endregion
    }

    /// <summary>
    /// Tells HRESULTs apart.
    /// </summary>
    public static class ErrorHandler
    {
        /// <summary>
        /// A negative HRESULT is a failure.
        /// </summary>
        public static bool Failed(int hr)
        {
            return hr < 0;
        }
    }
}
