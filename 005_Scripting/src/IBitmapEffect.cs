/*
 * Bitmap render effect contract over the 2D color bases, adding a read-write double GammaGreen.
 */
namespace Scripting
{
    public interface IBitmapEffect : IColor2DRenderEffect, IColor2DEffect, IRenderEffect, IEffect, IAspectRatioAdaptable, IRuntimeContentObject
    {
        double GammaGreen { get; set; }
    }
}
