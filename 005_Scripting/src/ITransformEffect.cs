namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect that changes the output of other effects.
    /// </summary>
    public interface ITransformEffect : IEffect
    {
    }
}
