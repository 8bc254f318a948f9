namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of the grid of an ActionPad tab.
    /// </summary>
    public interface IActionPadGridSettings : IRuntimeContentObject
    {
    }
}
