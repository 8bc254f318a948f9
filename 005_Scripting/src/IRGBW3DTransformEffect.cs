namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 3D RGBW effect changing the output of other effects.
    /// </summary>
    public interface IRGBW3DTransformEffect : IRGBW3DEffect, ITransformEffect
    {
    }
}
