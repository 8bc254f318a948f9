/*
 * Carries page ids in their new order after pages were reordered.
 */
namespace Sympholight.ActionPad.EditorLibrary.Event
{
    public class PageOrderedEventArgs
    {
        public string[] Ids { get; private set; }

        public PageOrderedEventArgs(string[] ids)
        {
            Ids = ids;
        }

    }
}
