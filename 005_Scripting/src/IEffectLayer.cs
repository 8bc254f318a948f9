namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a layer of a layered effect.
    /// </summary>
    public interface IEffectLayer : IRuntimeContentObject
    {
    }
}
