// Stand-in: the MediaImageActionTrigger content object is not in this source tree; this factory registers its type
// so the program starts and shows holding it load; it does nothing.
using SympholightCore.ActionPad;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore.ContentModel
{
    internal static class MediaImageActionTriggerFactory
    {
        public static ContentObjectFactory Create(ActionPadLibrary actionPadLibrary, IShowFileManager showFileManager)
        {
            return new StandInContentObjectFactory("MediaImageActionTrigger");
        }
    }
}
