// Stand-in: the NullPixel content object is not in this source tree; this factory registers its type
// so the program starts and shows holding it load; it does nothing.
using Torverex.Content.Model;

namespace SympholightCore.ContentModel
{
    internal static class NullPixelContentObject
    {
        public static ContentObjectFactory Factory { get; } = new StandInContentObjectFactory("NullPixel");
    }
}
