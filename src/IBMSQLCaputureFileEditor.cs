using Microsoft.VisualStudio.Shell;

namespace IBM.Profiler.Visualizer
{
    /// <summary>
    /// The package that Visual Studio loads. It registers the multi-file editor factory.
    /// </summary>
    public sealed class IBMSQLCaputureFileEditor : Package
    {
        #region Package Members

        /// <summary>
        /// Called when the package is sited; registers the editor factory.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            RegisterEditorFactory(new MultiFileEditorFactory(this));
        }
        #endregion
    }
}
