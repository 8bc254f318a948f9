namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an ActionPad image control.
    /// </summary>
    public interface IActionPadImageControl : IActionPadControl
    {
    }
}
