namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an ActionPad control with a background image.
    /// </summary>
    public interface IActionPadBackgroundImage : IRuntimeContentObject
    {
    }
}
