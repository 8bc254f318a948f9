namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect blended over the effects below it.
    /// </summary>
    public interface IBlendedEffect : ITransformEffect
    {
    }
}
