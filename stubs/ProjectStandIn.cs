// Stand-in for Visual Studio, which can't run here: a project of the shell, holding documents as items.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using static Microsoft.VisualStudio.VSConstants;

namespace Microsoft.VisualStudio.Shell
{
    /// <summary>
    /// A project: its items by moniker, and a value per item and property id.
    /// </summary>
    public class ProjectStandIn : IVsUIHierarchy, IVsProject
    {
        #region fields

        /// <summary>
        /// Lookups by moniker ignore case, and item ids start at 1 and follow the order in which
        /// documents are added. This stub has no root item, unlike a real project hierarchy, which
        /// has one.
        /// </summary>
        private readonly Dictionary<string, uint> items = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<Tuple<uint, int>, object> properties = new Dictionary<Tuple<uint, int>, object>();
        #endregion

        /// <summary>
        /// Adds the document as an item, or finds it, and gives its item id.
        /// </summary>
        public uint AddDocument(string pszMkDocument)
        {
            uint itemid;

            if (!items.TryGetValue(pszMkDocument, out itemid))
            {
                itemid = (uint)items.Count + 1;

                items.Add(pszMkDocument, itemid);
            }

            return itemid;
        }

        #region IVsProject Members
        public int IsDocumentInProject(string pszMkDocument, out int pfFound, VSDOCUMENTPRIORITY[] pdwPriority, out uint pitemid)
        {
            // This stub never writes pdwPriority. A real project reports the document's priority
            // in it, and the shell uses that priority to choose between projects.
            pfFound = items.TryGetValue(pszMkDocument, out pitemid) ? 1 : 0;

            return S_OK;
        }

        public int GetMkDocument(uint itemid, out string pbstrMkDocument) { pbstrMkDocument = null; return E_NOTIMPL; }
        public int OpenItem(uint itemid, ref Guid rguidLogicalView, IntPtr punkDocDataExisting, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = null; return E_NOTIMPL; }
        public int GetItemContext(uint itemid, out IOleServiceProvider ppSP) { ppSP = null; return E_NOTIMPL; }
        public int GenerateUniqueItemName(uint itemidLoc, string pszExt, string pszSuggestedRoot, out string pbstrItemName) { pbstrItemName = null; return E_NOTIMPL; }
        public int AddItem(uint itemidLoc, VSADDITEMOPERATION dwAddItemOperation, string pszItemName, uint cFilesToOpen, string[] rgpszFilesToOpen, IntPtr hwndDlgOwner, VSADDRESULT[] pResult) { return E_NOTIMPL; }
        #endregion

        #region IVsUIHierarchy Members
        public int GetProperty(uint itemid, int propid, out object pvar)
        {
            // In this stub, a property that was never set gives null with S_OK. A real hierarchy
            // returns a failure HRESULT for a property it does not support. The keep-alive test
            // relies on the null.
            properties.TryGetValue(Tuple.Create(itemid, propid), out pvar);

            return S_OK;
        }

        public int SetProperty(uint itemid, int propid, object var)
        {
            properties[Tuple.Create(itemid, propid)] = var;

            return S_OK;
        }

        public int SetSite(IOleServiceProvider psp) { return E_NOTIMPL; }
        public int GetSite(out IOleServiceProvider ppSP) { ppSP = null; return E_NOTIMPL; }
        public int QueryClose(out int pfCanClose) { pfCanClose = 0; return E_NOTIMPL; }
        public int Close() { return E_NOTIMPL; }
        public int GetGuidProperty(uint itemid, int propid, out Guid pguid) { pguid = Guid.Empty; return E_NOTIMPL; }
        public int SetGuidProperty(uint itemid, int propid, ref Guid rguid) { return E_NOTIMPL; }
        public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested) { ppHierarchyNested = IntPtr.Zero; pitemidNested = 0; return E_NOTIMPL; }
        public int GetCanonicalName(uint itemid, out string pbstrName) { pbstrName = null; return E_NOTIMPL; }
        public int ParseCanonicalName(string pszName, out uint pitemid) { pitemid = 0; return E_NOTIMPL; }
        public int Unused0() { return E_NOTIMPL; }
        public int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie) { pdwCookie = 0; return E_NOTIMPL; }
        public int UnadviseHierarchyEvents(uint dwCookie) { return E_NOTIMPL; }
        public int Unused1() { return E_NOTIMPL; }
        public int Unused2() { return E_NOTIMPL; }
        public int Unused3() { return E_NOTIMPL; }
        public int Unused4() { return E_NOTIMPL; }
        public int QueryStatusCommand(uint itemid, ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) { return E_NOTIMPL; }
        public int ExecCommand(uint itemid, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) { return E_NOTIMPL; }
        #endregion
    }
}
