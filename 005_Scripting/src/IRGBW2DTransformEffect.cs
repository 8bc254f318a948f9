namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 2D RGBW effect changing the output of other effects.
    /// </summary>
    public interface IRGBW2DTransformEffect : IRGBW2DEffect, ITransformEffect
    {
    }
}
