using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IBM.Profiler.Visualizer;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Example
{
    /// <summary>
    /// Does Visual Studio's part: loads the package, opens the document given with its editor, and
    /// shows the editor's pane.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Example.exe path/to/document");
                return 2;
            }

            string document = Path.GetFullPath(args[0]);

            ShellStandIn shell = new ShellStandIn();

            ((IVsPackage)new IBMSQLCaputureFileEditor()).SetSite(shell);

            IVsEditorFactory factory = shell.EditorFactories[typeof(MultiFileEditorFactory).GUID];

            // A file opened outside a solution goes into the external files project.
            uint itemid = shell.ExternalFilesProject.AddDocument(document);

            Guid logicalView = VSConstants.LOGVIEWID_Primary;
            string physicalView;
            IntPtr docView = IntPtr.Zero, docData;
            string caption;
            Guid cmdUI;
            int cdw;

            int hr = factory.MapLogicalView(ref logicalView, out physicalView);

            if (!ErrorHandler.Failed(hr))
            {
                hr = factory.CreateEditorInstance(VSConstants.CEF_OPENFILE, document, physicalView, shell.ExternalFilesProject,
                                                  itemid, IntPtr.Zero, out docView, out docData, out caption, out cmdUI, out cdw);
            }

            if (ErrorHandler.Failed(hr))
            {
                Console.Error.WriteLine("The editor could not be opened: 0x" + hr.ToString("X8"));
                return 1;
            }

            // The shell's window frame: the pane's window, docked, under the history file's path.
            Control window = (Control)((WindowPane)Marshal.GetObjectForIUnknown(docView)).Window;
            window.Dock = DockStyle.Fill;

            using (Form frame = new Form { Text = Path.Combine(Path.GetDirectoryName(document), "ClipboardHistory.txt") })
            {
                frame.Controls.Add(window);
                Application.Run(frame);
            }

            return 0;
        }
    }
}
