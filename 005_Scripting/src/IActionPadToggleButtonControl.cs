/*
 * Toggle button contract combining the button settings and their bases with a read-write
 * ToggleOnOffV2 state enum.
 */
namespace Scripting
{
    public interface IActionPadToggleButtonControl : IActionPadButtonSettings, IActionPadControl, IActionPadBasic, IActionPadRect, IActionPadTextSettings, IActionPadBackgroundImage, IActionPadImageAlignment, IRuntimeContentObject
    {
        Torverex.Content.ActionPad.Controls.ContentModel.ApToggleState ToggleOnOffV2 { get; set; }
    }
}
