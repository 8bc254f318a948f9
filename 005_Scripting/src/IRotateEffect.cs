namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect rotating another effect.
    /// </summary>
    public interface IRotateEffect : IRenderEffect
    {
    }
}
