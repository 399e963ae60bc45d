using System;

using System.IO;

using System.Runtime.InteropServices;

using System.Security.Permissions;

using Microsoft.VisualStudio;

using Microsoft.VisualStudio.Shell;

using Microsoft.VisualStudio.Shell.Interop;

using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace IBM.Profiler.Visualizer
{




/// <summary>

        /// This class implements the IVsEditorFactory interface.   This interface is used to create 

        /// an editor factory.   This implementation provides a custom multi-file editor.




/// </summary>

        [Guid("3CFBDB9D-02DB-4fc8-8D47-31090D0D1B3A")]

    public sealed class MultiFileEditorFactory : IVsEditorFactory, IDisposable

    {

        #region fields and c-Tors

        /// <summary>
        /// Starts with a separator because it is joined to a directory by plain concatenation, e.g.
        /// "C:\work" gives "C:\work\ClipboardHistory.txt".
        /// </summary>
        private const string HistoryFileName = "\\ClipboardHistory.txt";

        private IBMSQLCaputureFileEditor package;



        private ServiceProvider vsServiceProvider;




/// <summary>

            /// Creates new editor factory. Called from IBMSQLCaputureFileEditor class.

            /// </summary>

            /// <param name="package">Managed Package</param>

            public MultiFileEditorFactory(IBMSQLCaputureFileEditor package)

        {
            this.package = package;
        }
        #endregion



        #region IDisposable Members

        // dispose
        public void Dispose()
        {
        }
        #endregion


        #region helper methods

        /// <summary>
        /// Looks the document up in the running document table.
        /// </summary>
        private int FindDocumentInRunningTable(string documentPath,
                                               out string document,
                                               out IVsHierarchy documentHierarchy,
                                               out uint documentItemid)
        {
            // S_OK with document null means the file is not in the running table. When the doc
            // data is not a string, the result of the close query is returned, again with document
            // null.
            int hr = VSConstants.E_UNEXPECTED;

            document = null;

            documentHierarchy = null;

            documentItemid = VSConstants.VSITEMID_NIL;

            IVsRunningDocumentTable runningDocumentTable = GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;

            if (runningDocumentTable == null)
            {
                return VSConstants.E_UNEXPECTED;
            }

            IVsHierarchy hierarchy;

            uint itemid;

            IntPtr docData;

            uint docCookie;

            hr = runningDocumentTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, documentPath, out hierarchy,
                                                          out itemid, out docData, out docCookie);

            // Returning before the try keeps Marshal.Release off a zero pointer.
            if (docData == IntPtr.Zero)
            {
                return VSConstants.S_OK;
            }

            try
            {
                object data = Marshal.GetObjectForIUnknown(docData);

                // Doc data of any type other than string counts as incompatible.
                document = data as string;

                if (document == null)
                {
                    // The document is open with incompatible data; ask to close it.
                    IVsRunningDocumentTable2 runningDocumentTable2 = (IVsRunningDocumentTable2)runningDocumentTable;

                    int foundAndClosed = 0;

                    if (runningDocumentTable2 == null)
                    {
                        return VSConstants.E_UNEXPECTED;
                    }

                    return runningDocumentTable2.QueryCloseRunningDocument(documentPath, out foundAndClosed);
                }

                documentHierarchy = hierarchy;

                documentItemid = itemid;
            }
            finally
            {
                // Runs on every path out of the try, including the early return, so the reference
                // carried by docData is always released.
                Marshal.Release(docData);
            }

            return hr;
        }

        #endregion



        #region IVsEditorFactory Members

        /// <summary>
        /// Sets the site of the editor factory.
        /// </summary>
        public int SetSite(IOleServiceProvider psp)
        {
            // Must come before GetService. GetService dereferences this provider, so calling it
            // before SetSite or after Close throws.
            vsServiceProvider = new ServiceProvider(psp);

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Gets a service from the site.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return vsServiceProvider.GetService(serviceType);
        }

        /// <summary>
        /// Only the primary logical view is supported.
        /// </summary>
        public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
        {
            pbstrPhysicalView = null;

            // Only the primary view is supported, and it has no physical view name.
            if (VSConstants.LOGVIEWID_Primary == rguidLogicalView)
            {
                return VSConstants.S_OK;
            }

            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// Releases the service provider.
        /// </summary>
        public int Close()
        {
            if (vsServiceProvider != null)
            {
                vsServiceProvider.Dispose();

                vsServiceProvider = null;
            }

            return VSConstants.S_OK;
        }




/// <summary>

            /// Implements IVsEditorFactory::CreateEditorInstance().

            ///

            /// Used to create a new editor instance. The environment first calls

            /// IVsEditorFactory::MapLogicalView to determine whether the editor factory

            /// supports the view type requested by the environment. If it does, the

            /// environment calls CreateEditorInstance to actually create the editor.

            /// </summary>

            /// <param name="grfCreateDoc">CreateDocumentFlags.(values defined in Microsoft.VisualStudio.Shell.Interop.__VSCREATEEDITORFLAGS</param>

            /// <param name="pszMkDocument">Moniker describing document</param>


            /// <param name="pszPhysicalView">Physical view requested of document</param>


            /// <param name="pvHier">Hierarchy containing document</param>


            /// <param name="itemid">ItemID within hierarchy of document object</param>


            /// <param name="punkDocDataExisting">Buffer for document at pszMkDocument, if already open</param>


            /// <param name="ppunkDocView">Pointer to document view object</param>


            /// <param name="ppunkDocData">Pointer to document data object</param>


            /// <param name="pbstrEditorCaption">Pointer to caption to appear in editor tab, or empty string if no caption is specified</param>


            /// <param name="pguidCmdUI">Pointer to GUID of command UI to display for editor</param>


            /// <param name="pgrfCDW">When creating a new file (CEF_OPENFILE is not set in grfCreateDoc) this flag can be set to CDW_RDTFLAGS_DEFAULT, 

            /// and the environment will add the new file to the RDT and set all the correct RDT properties. If not, then the editor needs to add 

            /// the new file to the RDT itself</param>


            /// <returns></returns>


            [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]

        public int CreateEditorInstance(



            uint grfCreateDoc,

            string pszMkDocument,

            string pszPhysicalView,

            IVsHierarchy pvHier,
            uint itemid,

            IntPtr punkDocDataExisting,

            out IntPtr ppunkDocView,

            out IntPtr ppunkDocData,

            out string pbstrEditorCaption,

            out Guid pguidCmdUI,

            out int pgrfCDW)
        {
            // Initialize the out parameters

            ppunkDocView = IntPtr.Zero;

            ppunkDocData = IntPtr.Zero;

            pguidCmdUI = EditorGuids.EditorFactoryGuid;

            pgrfCDW = 0;

            pbstrEditorCaption = null;



            // Validate inputs

            if ((grfCreateDoc & (VSConstants.CEF_OPENFILE | VSConstants.CEF_SILENT)) == 0)
            {
                return VSConstants.E_INVALIDARG;
            }

            // An already open buffer is refused, so the environment does not hand this editor
            // foreign doc data.
            if (punkDocDataExisting != IntPtr.Zero)
            {
                return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
            }



            // The history file lies beside the document, or in the temp folder.

            string dir = Path.GetDirectoryName(pszMkDocument);

            string historyFile;

            // GetDirectoryName gives empty for a bare file name and null for a root path. Both
            // fall back to the temp folder.
            if (string.IsNullOrEmpty(dir))
            {
                historyFile = Path.GetTempPath() + HistoryFileName;
            }
            else
            {
                historyFile = dir + HistoryFileName;
            }



            // The pane's moniker is the history file, not the document that was requested.
            string mkDocument = historyFile;

            string secondDocument = null;

            IVsHierarchy secondDocHierarchy = null;

            uint secondDocItemid = VSConstants.VSITEMID_NIL;

            // A failure here stops creation. A success with no document leads on to the project
            // lookup below.
            int hr = FindDocumentInRunningTable(mkDocument, out secondDocument, out secondDocHierarchy, out secondDocItemid);

            if (ErrorHandler.Failed(hr))
            {
                return hr;
            }

            if (secondDocument == null)
            {
                hr = OpenFileLinesDocument(mkDocument, pvHier, itemid, out secondDocument, out secondDocHierarchy,
                                           out secondDocItemid);

                if (ErrorHandler.Failed(hr))
                {
                    return hr;
                }
            }



            // Create the Document (editor)

            IOleServiceProvider oleServiceProvider = GetService(typeof(IOleServiceProvider)) as IOleServiceProvider;

            // A separate provider for the pane, so the pane does not depend on the factory's own
            // provider, which Close disposes.
            ServiceProvider serviceProvider = new ServiceProvider(oleServiceProvider);

            MultiFileEditorPane newEditor = new MultiFileEditorPane(serviceProvider, package, mkDocument, secondDocument,

                                                           secondDocHierarchy, secondDocItemid);



            // Get the IUnknown for the editor

            ppunkDocView = Marshal.GetIUnknownForObject(newEditor);

            // One pane object acts as both view and doc data, so two IUnknown references to it are
            // handed out.
            ppunkDocData = Marshal.GetIUnknownForObject(newEditor);



            // Empty means no caption is specified.
            pbstrEditorCaption = "";



            return VSConstants.S_OK;

        }
        #endregion

        /// <summary>
        /// Makes sure the second document belongs to a project, moving it to the external files project if needed.
        /// </summary>
        public int OpenFileLinesDocument(string secondDocumentPath,
                                         IVsHierarchy primaryDocHierarchy,
                                         uint primaryDocItemid,
                                         out string secondDocument,
                                         out IVsHierarchy secondDocHierarchy,
                                         out uint secondDocItemid)
        {
            // Gives the hierarchy and item id of the file once it is in a project. secondDocument
            // comes back as an empty string on every path.
            int hr = VSConstants.E_UNEXPECTED;

            secondDocHierarchy = null;

            secondDocItemid = VSConstants.VSITEMID_NIL;

            secondDocument = "";

            IVsUIShellOpenDocument openDocument = GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;

            if (openDocument == null)
            {
                return VSConstants.E_UNEXPECTED;
            }

            IVsUIHierarchy uiHierarchy = null;

            uint documentItemid = VSConstants.VSITEMID_NIL;

            IOleServiceProvider documentServiceProvider = null;

            int documentInProject = 0;

            hr = openDocument.IsDocumentInAProject(secondDocumentPath, out uiHierarchy, out documentItemid,
                                                   out documentServiceProvider, out documentInProject);

            // Already in a project: use that hierarchy as is.
            if (documentInProject != 0)
            {
                secondDocHierarchy = uiHierarchy;

                secondDocItemid = documentItemid;

                return hr;
            }

            IVsExternalFilesManager externalFilesManager = GetService(typeof(SVsExternalFilesManager)) as IVsExternalFilesManager;

            if (externalFilesManager == null)
            {
                return VSConstants.E_UNEXPECTED;
            }

            IVsProject externalFilesProject;

            hr = externalFilesManager.GetExternalFilesProject(out externalFilesProject);

            if (externalFilesProject == null)
            {
                return VSConstants.E_UNEXPECTED;
            }

            // The primary item is kept alive before the transfer, while it is still known to be in
            // the external files project.
            if (Equals(primaryDocHierarchy, externalFilesProject))
            {
                primaryDocHierarchy.SetProperty(primaryDocItemid, (int)__VSHPROPID2.VSHPROPID_KeepAliveDocument, true);
            }

            hr = externalFilesManager.TransferDocument(null, secondDocumentPath, null);

            // Queried again to get the hierarchy and item id the transfer produced. A file still
            // outside any project is an error.
            hr = openDocument.IsDocumentInAProject(secondDocumentPath, out uiHierarchy, out documentItemid,
                                                   out documentServiceProvider, out documentInProject);

            if (documentInProject == 0)
            {
                return VSConstants.E_UNEXPECTED;
            }

            secondDocHierarchy = uiHierarchy;

            secondDocItemid = documentItemid;

            return hr;
        }
    }
}
