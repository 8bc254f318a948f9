/*
 * Extends IFlipEffect for color flipping with a settable FlipVertically flag.
 */
namespace Scripting
{
    public  interface IFlipColorEffect : Scripting.IFlipEffect
    {
        bool FlipVertically { get; set; }
    }
}
