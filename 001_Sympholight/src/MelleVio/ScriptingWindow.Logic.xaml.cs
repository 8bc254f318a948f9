/*
 * Holds the window's shared state: the mutable console message list, a read-only view of it for
 * binding, and the layout string for the dock site.
 */
using System.Collections.ObjectModel;
using Torverex.Base.Collections;

namespace MelleVio
{
    public partial class ScriptingWindow
    {
        #region Fields
        private readonly ObservableRangeCollection<ScriptCompilerMessage> consoleDatagridMessages;
        #endregion

        /// <summary>
        /// Wraps consoleDatagridMessages, so changes made through the writable list show up here
        /// for bound views.
        /// </summary>
        private readonly ReadOnlyObservableCollection<ScriptCompilerMessage> readOnlyConsoleMessages;

        private string serializedLayout;
    }
}
