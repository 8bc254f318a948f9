/*
 * Combines IColor2DRenderEffect and IAspectRatioAdaptable for live video and adds a settable
 * double GammaGreen.
 */
namespace Scripting
{
    public  interface ILiveVideoEffect : Scripting.IColor2DRenderEffect, Scripting.IAspectRatioAdaptable
    {
        double GammaGreen { get; set; }
    }
}
