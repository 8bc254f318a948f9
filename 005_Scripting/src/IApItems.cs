namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of the items of an ActionPad.
    /// </summary>
    public interface IApItems : IRuntimeContentObject
    {
    }
}
