namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an ActionPad colour wheel.
    /// </summary>
    public interface IActionPadColorPickerWheelControl : IActionPadBasicColorPicker, IActionPadAdvanceColorPickerWheel, IActionPadControl
    {
    }
}
