using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Xunit;

namespace IBM.Profiler.Visualizer.Tests
{
    /// <summary>
    /// The factory as the package registers it, with the shell stand-in as host.
    /// </summary>
    public class MultiFileEditorFactoryTests : IDisposable
    {
        private readonly ShellStandIn shell = new ShellStandIn();
        /// <summary>
        /// Not readonly, because one test re-sites the package on a different shell and replaces
        /// the factory.
        /// </summary>
        private IVsEditorFactory factory;
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string document;
        private readonly string history;
        /// <summary>
        /// These are the out targets shared by every Create call, which lets the tests inspect the
        /// last call's outputs afterwards.
        /// </summary>
        private IntPtr docView, docData;
        private string caption;
        private Guid cmdUI;
        private int cdw;

        public MultiFileEditorFactoryTests()
        {
            factory = Site(shell);
            Directory.CreateDirectory(dir);
            document = Path.Combine(dir, "capture.sql");
            history = dir + "\\ClipboardHistory.txt";
            File.WriteAllText(Path.Combine(dir, "ClipboardHistory.txt"), "text from the file");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Sites the package on the host and gives the factory that it registers.
        /// </summary>
        private static IVsEditorFactory Site(ShellStandIn host)
        {
            ((IVsPackage)new IBMSQLCaputureFileEditor()).SetSite(host);
            return host.EditorFactories[typeof(MultiFileEditorFactory).GUID];
        }

        private int Create(uint flags, string path, IVsHierarchy hierarchy, uint itemid, IntPtr existing)
        {
            return factory.CreateEditorInstance(flags, path, null, hierarchy, itemid, existing, out docView, out docData,
                                                out caption, out cmdUI, out cdw);
        }

        /// <summary>
        /// Opens the path and gives the text that the pane shows.
        /// </summary>
        private string Open(string path, IVsHierarchy hierarchy = null, uint itemid = 0)
        {
            // CEF_OPENFILE with no existing doc data is the only call that the refusal test does
            // not reject. The pane is expected to serve as both the view and the doc data, and the
            // caption is expected to be empty.
            Assert.Equal(VSConstants.S_OK, Create(VSConstants.CEF_OPENFILE, path, hierarchy, itemid, IntPtr.Zero));
            MultiFileEditorPane pane = (MultiFileEditorPane)Marshal.GetObjectForIUnknown(docView);
            Assert.Same(pane, Marshal.GetObjectForIUnknown(docData));
            Assert.Equal("", caption);
            return ((SveRichTextBox)pane.Window).Text;
        }

        private void OpenInTable(object data)
        {
            uint cookie;
            // GetIUnknownForObject adds a reference that the stub's registration does not take
            // over, because it converts the pointer to a managed object. Releasing the reference
            // here keeps the count balanced.
            IntPtr unknown = Marshal.GetIUnknownForObject(data);
            shell.RegisterAndLockDocument(0, history, null, 0, unknown, out cookie);
            Marshal.Release(unknown);
        }

        private bool Transferred(string moniker)
        {
            int found;
            uint itemid;
            // The history counts as transferred when its moniker is an item of the external files
            // project.
            shell.ExternalFilesProject.IsDocumentInProject(moniker, out found, null, out itemid);
            return found != 0;
        }

        [Fact]
        public void SitingThePackageRegistersTheFactoryUnderItsGuid()
        {
            Assert.IsType<MultiFileEditorFactory>(factory);
        }

        [Fact]
        public void OnlyThePrimaryViewIsSupported()
        {
            Guid primary = VSConstants.LOGVIEWID_Primary;
            Guid other = Guid.NewGuid();
            string physicalView;

            Assert.Equal(VSConstants.S_OK, factory.MapLogicalView(ref primary, out physicalView));
            Assert.Equal(VSConstants.E_NOTIMPL, factory.MapLogicalView(ref other, out physicalView));
        }

        [Fact]
        public void CreateEditorInstanceRefusesOtherFlagsAndExistingDocData()
        {
            IntPtr existing = Marshal.GetIUnknownForObject("open elsewhere");

            // Flags without CEF_OPENFILE give E_INVALIDARG. Any existing doc data, here a string,
            // gives VS_E_INCOMPATIBLEDOCDATA.
            Assert.Equal(VSConstants.E_INVALIDARG, Create(0, document, null, 0, IntPtr.Zero));
            Assert.Equal(VSConstants.VS_E_INCOMPATIBLEDOCDATA, Create(VSConstants.CEF_OPENFILE, document, null, 0, existing));
            Marshal.Release(existing);
        }

        [Fact]
        public void HistoryInNoProjectIsTransferredAndShownFromItsFile()
        {
            // The document is first added to the external files project, so the factory is called
            // as it would be for a file opened outside a solution.
            Assert.Equal("text from the file", Open(document, shell.ExternalFilesProject, shell.ExternalFilesProject.AddDocument(document)));
            Assert.True(Transferred(history));
        }

        [Fact]
        public void OpenHistoryWithStringDocDataIsShownAndNotTransferred()
        {
            // String doc data for the history moniker wins over the file's text and leaves the
            // history where it is.
            OpenInTable("text in the table");

            Assert.Equal("text in the table", Open(document));
            Assert.False(Transferred(history));
        }

        [Fact]
        public void OpenHistoryWithOtherDocDataIsClosedThenTransferred()
        {
            IVsHierarchy hierarchy;
            uint itemid, cookie;
            OpenInTable(new object());

            Assert.Equal("text from the file", Open(document));
            // A zero pointer from the stub means the moniker left the table, so the factory is
            // expected to have closed the non-string doc data before transferring the history.
            shell.FindAndLockDocument(0, history, out hierarchy, out itemid, out docData, out cookie);
            Assert.Equal(IntPtr.Zero, docData);
            Assert.True(Transferred(history));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OnlyAPrimaryDocumentInTheExternalFilesProjectIsKeptAlive(bool outsideASolution)
        {
            ProjectStandIn project = outsideASolution ? shell.ExternalFilesProject : new ProjectStandIn();
            uint itemid = project.AddDocument(document);
            object keptAlive;

            Open(document, project, itemid);
            project.GetProperty(itemid, (int)__VSHPROPID2.VSHPROPID_KeepAliveDocument, out keptAlive);
            // Only an item of the external files project gets VSHPROPID_KeepAliveDocument set to
            // true. For any other project the property stays unset, which the stub reports as
            // null.
            Assert.Equal(outsideASolution ? (object)true : null, keptAlive);
        }

        [Fact]
        public void HistoryInAnotherProjectIsNotTransferred()
        {
            ProjectStandIn solutionProject = new ProjectStandIn();
            // Projects[0] does not hold the history, so the shell's search reaches this project
            // and the factory is expected to leave the history there.
            solutionProject.AddDocument(history);
            shell.Projects.Add(solutionProject);

            Open(document);
            Assert.False(Transferred(history));
        }

        /// <summary>
        /// A shell whose external files manager has no project to place the history in.
        /// </summary>
        private sealed class NoExternalFilesShell : ShellStandIn, IVsExternalFilesManager
        {
            /// <summary>
            /// The new method hides ShellStandIn's version, and restating IVsExternalFilesManager
            /// on this class maps that interface to it. Calls through the interface therefore get a
            /// null project.
            /// </summary>
            public new int GetExternalFilesProject(out IVsProject ppProject)
            {
                ppProject = null;
                return VSConstants.S_OK;
            }
        }

        [Fact]
        public void HistoryThatCannotBePlacedInAProjectFailsTheEditor()
        {
            factory = Site(new NoExternalFilesShell());

            // Without a project for the history, the factory is expected to fail with E_UNEXPECTED
            // and to create no view.
            Assert.Equal(VSConstants.E_UNEXPECTED, Create(VSConstants.CEF_OPENFILE, document, null, 0, IntPtr.Zero));
            Assert.Equal(IntPtr.Zero, docView);
        }

        [Fact]
        public void BareFileNameFindsTheHistoryInTheTempFolder()
        {
            Open("capture.sql");
            // A name with no directory is expected to have its history moniker formed from the
            // temp folder, in the same way as the history moniker in the constructor.
            Assert.True(Transferred(Path.GetTempPath() + "\\ClipboardHistory.txt"));
        }
    }
}
