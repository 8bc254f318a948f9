namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an animation of a property.
    /// </summary>
    public interface IAnimationDescription : IRuntimeContentObject
    {
    }
}
