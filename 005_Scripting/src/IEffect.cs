namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect.
    /// </summary>
    public interface IEffect : IRuntimeContentObject
    {
    }
}
