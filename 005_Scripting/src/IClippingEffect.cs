namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect clipping another effect.
    /// </summary>
    public interface IClippingEffect : IRenderEffect
    {
    }
}
