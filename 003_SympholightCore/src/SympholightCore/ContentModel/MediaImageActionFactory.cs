// Stand-in: the MediaImageAction content object is not in this source tree; this factory registers its type
// so the program starts and shows holding it load; it does nothing.
using Torverex.Content.Model;

namespace SympholightCore.ContentModel
{
    internal static class MediaImageActionFactory
    {
        public static ContentObjectFactory Instance { get; } = new StandInContentObjectFactory("MediaImageAction");
    }
}
