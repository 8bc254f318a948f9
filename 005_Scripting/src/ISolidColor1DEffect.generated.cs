/*
 * Extends ISolidChannelValueEffect for the 1D case with a settable ProPhotoColor Value.
 */
using Torverex.Scripting.Compatibility;


namespace Scripting
{
    public  interface ISolidColor1DEffect : Scripting.ISolidChannelValueEffect
    {
        ProPhotoColor Value { get; set; }
    }
}
