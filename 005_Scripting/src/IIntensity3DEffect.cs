namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 3D intensity effect.
    /// </summary>
    public interface IIntensity3DEffect : IEffect
    {
    }
}
