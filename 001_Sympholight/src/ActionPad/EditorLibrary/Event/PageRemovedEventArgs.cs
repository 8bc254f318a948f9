/*
 * Carries the id of an ActionPad page removed from an editor.
 */
namespace Sympholight.ActionPad.EditorLibrary.Event
{
    public class PageRemovedEventArgs
    {
        public string Id { get; private set; }

        public PageRemovedEventArgs(string id)
        {
            Id = id;
        }
    }
}
