using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace IBM.Profiler.Visualizer
{
    /// <summary>
    /// Editor pane that shows the clipboard history in a SveRichTextBox.
    /// </summary>
    public sealed class MultiFileEditorPane : WindowPane
    {
        #region fields and c-Tors

        private readonly SveRichTextBox historyBox = new SveRichTextBox();

        /// <summary>
        /// Creates the pane. Called from MultiFileEditorFactory.CreateEditorInstance.
        /// </summary>
        /// <param name="provider">Service provider of the pane</param>
        /// <param name="package">Package that owns the editor</param>
        /// <param name="mkDocument">Path of the history file</param>
        /// <param name="secondDocument">History text; empty when it is to be read from mkDocument</param>
        /// <param name="secondDocHierarchy">Hierarchy that holds the history file</param>
        /// <param name="secondDocItemid">Item id of the history file in that hierarchy</param>
        public MultiFileEditorPane(IServiceProvider provider, IBMSQLCaputureFileEditor package, string mkDocument,
                                   string secondDocument, IVsHierarchy secondDocHierarchy, uint secondDocItemid)
            : base(provider)
        {
            if (string.IsNullOrEmpty(secondDocument) && File.Exists(mkDocument))
            {
                secondDocument = File.ReadAllText(mkDocument);
            }

            historyBox.Text = secondDocument;
        }
        #endregion

        /// <summary>
        /// The history box.
        /// </summary>
        public override IWin32Window Window
        {
            get { return historyBox; }
        }
    }
}
