/*
 * Extends IFlipEffect for intensity flipping with a settable FlipVertically flag.
 */
namespace Scripting
{
    public  interface IFlipIntensityEffect : Scripting.IFlipEffect
    {
        bool FlipVertically { get; set; }
    }
}
