// Stand-in for Visual Studio, which can't run here: the base class of an editor or tool window pane.
using System;
using System.Windows.Forms;

namespace Microsoft.VisualStudio.Shell
{
    /// <summary>
    /// A pane that the shell shows through its Window.
    /// </summary>
    public abstract class WindowPane
    {
        protected WindowPane(IServiceProvider provider)
        {
        }

        /// <summary>
        /// The control that the pane shows.
        /// </summary>
        public virtual IWin32Window Window
        {
            get { return null; }
        }
    }
}
