// Stand-in: the ActionPadTrigger content object is not in this source tree; this factory registers its type
// so the program starts and shows holding it load; it does nothing.
using SympholightCore.ActionPad;
using Torverex.Content.Model;

namespace SympholightCore.ContentModel
{
    internal static class ActionPadTriggerFactory
    {
        public static ContentObjectFactory Create(ActionPadLibrary actionPadLibrary)
        {
            return new StandInContentObjectFactory("ActionPadTrigger");
        }
    }
}
