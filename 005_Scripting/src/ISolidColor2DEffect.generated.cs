/*
 * Extends ISolidChannelValueEffect for the 2D case with a settable ProPhotoColor Value.
 */
using Torverex.Scripting.Compatibility;


namespace Scripting
{
    public  interface ISolidColor2DEffect : Scripting.ISolidChannelValueEffect
    {
        ProPhotoColor Value { get; set; }
    }
}
