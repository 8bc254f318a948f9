namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 1D RGBW effect changing the output of other effects.
    /// </summary>
    public interface IRGBW1DTransformEffect : IRGBW1DEffect, ITransformEffect
    {
    }
}
