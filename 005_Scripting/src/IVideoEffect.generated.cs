/*
 * Combines IColor2DRenderEffect and IAspectRatioAdaptable for video and adds a settable double
 * GammaGreen.
 */
namespace Scripting
{
    public  interface IVideoEffect : Scripting.IColor2DRenderEffect, Scripting.IAspectRatioAdaptable
    {
        double GammaGreen { get; set; }
    }
}
