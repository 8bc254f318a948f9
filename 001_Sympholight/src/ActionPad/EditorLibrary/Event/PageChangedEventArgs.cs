/*
 * Carries the new name of an ActionPad page, identified by its id.
 */
using System;

namespace Sympholight.ActionPad.EditorLibrary.Event
{
    public class PageChangedEventArgs : EventArgs
    {
        public string Name { get; private set; }

        public string Id { get; private set; }

        public PageChangedEventArgs(string name, string id)
        {
            Name = name;
            Id = id;
        }
    }
}
