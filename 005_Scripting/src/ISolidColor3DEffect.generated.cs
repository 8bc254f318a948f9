/*
 * Extends ISolidChannelValueEffect for the 3D case with a settable ProPhotoColor Value.
 */
using Torverex.Scripting.Compatibility;


namespace Scripting
{
    public  interface ISolidColor3DEffect : Scripting.ISolidChannelValueEffect
    {
        ProPhotoColor Value { get; set; }
    }
}
