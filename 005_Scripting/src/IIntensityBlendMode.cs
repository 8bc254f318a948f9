namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a blend method of intensity effects.
    /// </summary>
    public interface IIntensityBlendMode : IRuntimeContentObject
    {
    }
}
