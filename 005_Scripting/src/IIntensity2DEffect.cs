namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 2D intensity effect.
    /// </summary>
    public interface IIntensity2DEffect : IEffect
    {
    }
}
