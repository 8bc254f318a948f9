/*
 * A tree node tied to one Script that keeps its display name equal to the script's class name. It
 * re-reads ClassName on each CodeChanged event, and moves that work onto the dispatcher captured
 * at construction when the event arrives on another thread.
 */
namespace MelleVio
{
    using System;
    using System.ComponentModel;
    using System.Windows.Threading;
    using SympholightCore.Scripting.Model;

    public sealed class ScriptTreeScriptItem : ScriptTreeGenericItem
    {
        private readonly Dispatcher _uiDispatcher;
        private readonly Script _script;

        public ScriptTreeScriptItem(Script script)
            : base(script.ClassName)
        {
            // This captures the dispatcher of the constructing thread, so the item has to be
            // created on the UI thread for later name updates to reach the UI.
            this._uiDispatcher = Dispatcher.CurrentDispatcher;
            this._script = script;
            script.CodeChanged += this.OnScriptOnCodeChanged;
        }

        public Script Script => this._script;

        private void OnScriptOnCodeChanged(object sender, EventArgs args)
        {
            if (this._uiDispatcher.CheckAccess())
            {
                this.EnsureCodeChanged();
            }
            else
            {
                // Dispatcher.Invoke blocks the thread raising CodeChanged until the display name
                // has been updated.
                this._uiDispatcher.Invoke((Action)this.EnsureCodeChanged);
            }
        }

        private void EnsureCodeChanged()
        {
            this.DisplayName = this.Script.ClassName;
        }
    }
}
