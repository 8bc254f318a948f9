/*
 * Carries the name, id and list position of a page just added to an ActionPad editor.
 */
using System;

namespace Sympholight.ActionPad.EditorLibrary.Event
{
    public class PageAddedEventArgs : EventArgs
    {
        /// <summary>
        /// ActionPad-Tab.Text
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// ActionPad-Tab.ID
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Position in the page list; GuiEditorTreeItemViewModel appends the page when this is
        /// negative.
        /// </summary>
        public int Index { get; private set; }

        public PageAddedEventArgs(string name, string id, int index)
        {
            Name = name;
            Id = id;
            Index = index;
        }
    }
}
