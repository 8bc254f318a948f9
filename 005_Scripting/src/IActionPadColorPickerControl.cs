namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an ActionPad colour picker.
    /// </summary>
    public interface IActionPadColorPickerControl : IActionPadBasicColorPicker, IActionPadControl
    {
    }
}
