// Stand-in for Visual Studio, which can't run here: the shell and the services that it serves to
// packages and editor factories.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using static Microsoft.VisualStudio.VSConstants;

namespace Microsoft.VisualStudio.Shell
{
    /// <summary>
    /// The shell: registers editor factories, keeps the running document table and the projects,
    /// and serves itself for each of those services.
    /// </summary>
    public class ShellStandIn : IOleServiceProvider, IVsRegisterEditors, IVsRunningDocumentTable, IVsRunningDocumentTable2,
                                IVsUIShellOpenDocument, IVsExternalFilesManager
    {
        #region fields

        /// <summary>
        /// Only these GUIDs are served, and each one is answered by this same object. A real shell
        /// serves many more services, each from its own implementation.
        /// </summary>
        private static readonly Guid[] Services =
        {
            typeof(SVsRegisterEditors).GUID, typeof(IOleServiceProvider).GUID, typeof(SVsRunningDocumentTable).GUID,
            typeof(SVsUIShellOpenDocument).GUID, typeof(SVsExternalFilesManager).GUID
        };

        /// <summary>
        /// A document in the running document table.
        /// </summary>
        private sealed class RunningDocument
        {
            public IVsHierarchy Hierarchy;
            public uint ItemId;
            public object DocData;
            public uint Cookie;
        }

        private readonly Dictionary<string, RunningDocument> runningDocuments =
            new Dictionary<string, RunningDocument>(StringComparer.OrdinalIgnoreCase);

        private uint lastCookie;

        /// <summary>
        /// Registered editor factories by editor GUID.
        /// </summary>
        public readonly Dictionary<Guid, IVsEditorFactory> EditorFactories = new Dictionary<Guid, IVsEditorFactory>();

        /// <summary>
        /// The projects that the shell holds, the external files project first.
        /// </summary>
        public readonly List<ProjectStandIn> Projects = new List<ProjectStandIn> { new ProjectStandIn() };

        /// <summary>
        /// Holds the files that are open outside any other project.
        /// </summary>
        public ProjectStandIn ExternalFilesProject
        {
            get { return Projects[0]; }
        }
        #endregion

        #region IServiceProvider Members
        /// <summary>
        /// riid is ignored here: the caller always gets this object's IUnknown. A real QueryService
        /// returns the interface that riid asks for. ServiceProvider casts the result itself, so
        /// the stub's callers still get what they need.
        /// </summary>
        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            ppvObject = IntPtr.Zero;

            if (!Services.Contains(guidService))
            {
                return E_NOINTERFACE;
            }

            ppvObject = Marshal.GetIUnknownForObject(this);

            return S_OK;
        }
        #endregion

        #region IVsRegisterEditors Members
        public int RegisterEditor(ref Guid rguidEditor, IVsEditorFactory pVsPF, out uint pdwCookie)
        {
            EditorFactories[rguidEditor] = pVsPF;

            pVsPF.SetSite(this);

            pdwCookie = ++lastCookie;

            return S_OK;
        }

        /// <summary>
        /// This stub cannot unregister a factory, while a real shell removes it by its cookie. A
        /// factory stays in EditorFactories for the shell's lifetime.
        /// </summary>
        public int UnregisterEditor(uint dwCookie) { return E_NOTIMPL; }
        #endregion

        #region IVsRunningDocumentTable Members
        /// <summary>
        /// The lock type is ignored and no read or edit lock counts are kept, whereas the real
        /// table counts them. Registering a moniker again replaces its entry and hands out a new
        /// cookie. The doc data is held as a managed object, so the caller still owns its pointer
        /// and must release it.
        /// </summary>
        public int RegisterAndLockDocument(uint grfRDTLockType, string pszMkDocument, IVsHierarchy pHier, uint itemid,
                                           IntPtr punkDocData, out uint pdwCookie)
        {
            pdwCookie = ++lastCookie;

            runningDocuments[pszMkDocument] = new RunningDocument
            {
                Hierarchy = pHier, ItemId = itemid, DocData = Marshal.GetObjectForIUnknown(punkDocData), Cookie = pdwCookie
            };

            return S_OK;
        }

        /// <summary>
        /// Hands out a new IUnknown pointer to the doc data, or IntPtr.Zero when the moniker is not open.
        /// </summary>
        public int FindAndLockDocument(uint dwRDTLockType, string pszMkDocument, out IVsHierarchy ppHier, out uint pitemid,
                                       out IntPtr ppunkDocData, out uint pdwCookie)
        {
            // No lock is taken here, whereas the real table adds one unless asked not to. An
            // unknown moniker still returns S_OK, with a null hierarchy, VSITEMID_NIL, a zero
            // pointer and cookie 0, so callers must test the pointer.
            RunningDocument document;

            runningDocuments.TryGetValue(pszMkDocument, out document);

            ppHier = document?.Hierarchy;

            pitemid = document?.ItemId ?? VSITEMID_NIL;

            ppunkDocData = document == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(document.DocData);

            pdwCookie = document?.Cookie ?? 0;

            return S_OK;
        }

        public int LockDocument(uint grfRDTLockType, uint dwCookie) { return E_NOTIMPL; }
        public int UnlockDocument(uint grfRDTLockType, uint dwCookie) { return E_NOTIMPL; }
        public int RenameDocument(string pszMkDocumentOld, string pszMkDocumentNew, IntPtr pHier, uint itemidNew) { return E_NOTIMPL; }
        public int AdviseRunningDocTableEvents(IVsRunningDocTableEvents pSink, out uint pdwCookie) { pdwCookie = 0; return E_NOTIMPL; }
        public int UnadviseRunningDocTableEvents(uint dwCookie) { return E_NOTIMPL; }
        public int GetDocumentInfo(uint docCookie, out uint pgrfRDTFlags, out uint pdwReadLocks, out uint pdwEditLocks, out string pbstrMkDocument, out IVsHierarchy ppHier, out uint pitemid, out IntPtr ppunkDocData) { pgrfRDTFlags = pdwReadLocks = pdwEditLocks = pitemid = 0; pbstrMkDocument = null; ppHier = null; ppunkDocData = IntPtr.Zero; return E_NOTIMPL; }
        public int NotifyDocumentChanged(uint dwCookie, uint grfDocChanged) { return E_NOTIMPL; }
        public int NotifyOnAfterSave(uint dwCookie) { return E_NOTIMPL; }
        public int GetRunningDocumentsEnum(out IEnumRunningDocuments ppenum) { ppenum = null; return E_NOTIMPL; }
        public int SaveDocuments(uint grfSaveOpts, IVsHierarchy pHier, uint itemid, uint docCookie) { return E_NOTIMPL; }
        public int NotifyOnBeforeSave(uint dwCookie) { return E_NOTIMPL; }
        public int RegisterDocumentLockHolder(uint grfRDLH, uint dwCookie, IVsDocumentLockHolder pLockHolder, out uint pdwLHCookie) { pdwLHCookie = 0; return E_NOTIMPL; }
        public int UnregisterDocumentLockHolder(uint dwLHCookie) { return E_NOTIMPL; }
        public int ModifyDocumentFlags(uint docCookie, uint grfFlags, int fSet) { return E_NOTIMPL; }
        #endregion

        #region IVsRunningDocumentTable2 Members
        /// <summary>
        /// Closes the document: it leaves the running document table.
        /// </summary>
        public int QueryCloseRunningDocument(string pszMkDocument, out int pfFoundAndClosed)
        {
            // The entry is simply dropped: nothing is saved, no user is asked and no locks are
            // checked. A real table does save or prompt for a dirty document before closing it.
            pfFoundAndClosed = runningDocuments.Remove(pszMkDocument) ? 1 : 0;

            return S_OK;
        }

        public int CloseDocuments(uint grfSaveOptions, IVsHierarchy pHierarchy, uint docCookie) { return E_NOTIMPL; }
        public int FindAndLockDocumentEx(uint grfRDTLockType, string pszMkDocument, IVsHierarchy pHierPreferred, uint itemidPreferred, out IVsHierarchy ppHierActual, out uint pitemidActual, out IntPtr ppunkDocDataActual, out uint pdwCookie) { ppHierActual = null; pitemidActual = pdwCookie = 0; ppunkDocDataActual = IntPtr.Zero; return E_NOTIMPL; }
        public int FindOrRegisterAndLockDocument(uint grfRDTLockType, string pszMkDocument, IVsHierarchy pHierPreferred, uint itemidPreferred, IntPtr punkDocData, out IVsHierarchy ppHierActual, out uint pitemidActual, out IntPtr ppunkDocDataActual, out uint pdwCookie) { ppHierActual = null; pitemidActual = pdwCookie = 0; ppunkDocDataActual = IntPtr.Zero; return E_NOTIMPL; }
        #endregion

        #region IVsUIShellOpenDocument Members
        /// <summary>
        /// Asks each project for the document and gives back the first that has it.
        /// </summary>
        public int IsDocumentInAProject(string pszMkDocument, out IVsUIHierarchy ppUIH, out uint pitemid,
                                        out IOleServiceProvider ppSP, out int pDocInProj)
        {
            ppUIH = null;

            pitemid = VSITEMID_NIL;

            ppSP = null;

            pDocInProj = 0;

            // The first project in list order that holds the moniker wins, so the external files
            // project, Projects[0], is asked first. A real shell asks every project and picks the
            // one reporting the highest priority. ppSP always stays null in this stub.
            foreach (ProjectStandIn project in Projects)
            {
                uint itemid;

                project.IsDocumentInProject(pszMkDocument, out pDocInProj, null, out itemid);

                if (pDocInProj != 0)
                {
                    ppUIH = project;

                    pitemid = itemid;

                    break;
                }
            }

            return S_OK;
        }

        public int IsDocumentOpen(IVsUIHierarchy pHierCaller, uint itemidCaller, string pszMkDocument, ref Guid rguidLogicalView, uint grfIDO, out IVsUIHierarchy ppHierOpen, uint[] pitemidOpen, out IVsWindowFrame ppWindowFrame, out int pfOpen) { ppHierOpen = null; ppWindowFrame = null; pfOpen = 0; return E_NOTIMPL; }
        public int OpenDocumentViaProject(string pszMkDocument, ref Guid rguidLogicalView, out IOleServiceProvider ppSP, out IVsUIHierarchy ppHier, out uint pitemid, out IVsWindowFrame ppWindowFrame) { ppSP = null; ppHier = null; pitemid = 0; ppWindowFrame = null; return E_NOTIMPL; }
        public int OpenStandardEditor(uint grfOpenStandard, string pszMkDocument, ref Guid rguidLogicalView, string pszOwnerCaption, IVsUIHierarchy pHier, uint itemid, IntPtr punkDocDataExisting, IOleServiceProvider psp, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = null; return E_NOTIMPL; }
        public int OpenStandardPreviewer(uint ospOpenDocPreviewer, string pszURL, VSPREVIEWRESOLUTION resolution, uint dwReserved) { return E_NOTIMPL; }
        public int GetStandardEditorFactory(uint dwReserved, ref Guid pguidEditorType, string pszMkDocument, ref Guid rguidLogicalView, out string pbstrPhysicalView, out IVsEditorFactory ppEF) { pbstrPhysicalView = null; ppEF = null; return E_NOTIMPL; }
        public int MapLogicalView(ref Guid rguidEditorType, ref Guid rguidLogicalView, out string pbstrPhysicalView) { pbstrPhysicalView = null; return E_NOTIMPL; }
        public int OpenSpecificEditor(uint grfOpenSpecific, string pszMkDocument, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, string pszOwnerCaption, IVsUIHierarchy pHier, uint itemid, IntPtr punkDocDataExisting, IOleServiceProvider pSPHierContext, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = null; return E_NOTIMPL; }
        public int InitializeEditorInstance(uint grfIEI, IntPtr punkDocView, IntPtr punkDocData, string pszMkDocument, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, string pszOwnerCaption, string pszEditorCaption, IVsUIHierarchy pHier, uint itemid, IntPtr punkDocDataExisting, IOleServiceProvider pSPHierContext, ref Guid rguidCmdUI, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = null; return E_NOTIMPL; }
        public int IsSpecificDocumentViewOpen(IVsUIHierarchy pHierCaller, uint itemidCaller, string pszMkDocument, ref Guid rguidEditorType, string pszPhysicalView, uint grfIDO, out IVsUIHierarchy ppHierOpen, out uint pitemidOpen, out IVsWindowFrame ppWindowFrame, out int pfOpen) { ppHierOpen = null; pitemidOpen = 0; ppWindowFrame = null; pfOpen = 0; return E_NOTIMPL; }
        public int OpenDocumentViaProjectWithSpecific(string pszMkDocument, uint grfEditorFlags, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, out IOleServiceProvider ppSP, out IVsUIHierarchy ppHier, out uint pitemid, out IVsWindowFrame ppWindowFrame) { ppSP = null; ppHier = null; pitemid = 0; ppWindowFrame = null; return E_NOTIMPL; }
        public int OpenCopyOfStandardEditor(IVsWindowFrame pWindowFrame, ref Guid rguidLogicalView, out IVsWindowFrame ppNewWindowFrame) { ppNewWindowFrame = null; return E_NOTIMPL; }
        public int GetFirstDefaultPreviewer(out string pbstrDefBrowserPath, out int pfIsInternalBrowser, out int pfIsSystemBrowser) { pbstrDefBrowserPath = null; pfIsInternalBrowser = pfIsSystemBrowser = 0; return E_NOTIMPL; }
        public int SearchProjectsForRelativePath(uint grfRPS, string pszRelPath, string[] pbstrAbsPath) { return E_NOTIMPL; }
        public int AddStandardPreviewer(string pszExePath, string pszDisplayName, int fUseDDE, string pszDDEService, string pszDDETopicOpenURL, string pszDDEItemOpenURL, string pszDDETopicActivate, string pszDDEItemActivate, uint aspAddPreviewerFlags) { return E_NOTIMPL; }
        #endregion

        #region IVsExternalFilesManager Members
        public int GetExternalFilesProject(out IVsProject ppProject)
        {
            ppProject = ExternalFilesProject;

            return S_OK;
        }

        /// <summary>
        /// Adds the new moniker to the external files project.
        /// </summary>
        public int TransferDocument(string pszMkDocumentOld, string pszMkDocumentNew, IVsWindowFrame punkWindowFrame)
        {
            // Only the new moniker is added here. The old moniker and the window frame are
            // ignored, and the returned item id is discarded.
            ExternalFilesProject.AddDocument(pszMkDocumentNew);

            return S_OK;
        }

        public int AddDocument(uint dwCDW, string pszMkDocument, IntPtr punkDocView, IntPtr punkDocData, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidCmdUI, string pszOwnerCaption, string pszEditorCaption, out int pfDefaultPosition, out IVsWindowFrame ppWindowFrame) { pfDefaultPosition = 0; ppWindowFrame = null; return E_NOTIMPL; }
        public int IsVisible(out int pfVisible) { pfVisible = 0; return E_NOTIMPL; }
        #endregion
    }
}
