/*
 * Carries the id of the ActionPad page that became selected in an editor.
 */
using System;

namespace Sympholight.ActionPad.EditorLibrary.Event
{
    public class PageSelectedEventArgs : EventArgs
    {
        public string Id { get; private set; }

        public PageSelectedEventArgs(string id)
        {
            Id = id;
        }
    }
}
