namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 3D RGBW effect rendering output of its own.
    /// </summary>
    public interface IRGBW3DRenderEffect : IRGBW3DEffect, IRenderEffect
    {
    }
}
