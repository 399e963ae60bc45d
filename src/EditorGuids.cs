using System;

namespace IBM.Profiler.Visualizer
{
    /// <summary>
    /// GUIDs of the editor.
    /// </summary>
    public static class EditorGuids
    {
        /// <summary>
        /// The GUID of MultiFileEditorFactory, handed out as the editor's command UI GUID.
        /// </summary>
        public static readonly Guid EditorFactoryGuid = new Guid("3CFBDB9D-02DB-4fc8-8D47-31090D0D1B3A");
    }
}
