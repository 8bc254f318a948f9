/*
 * Button contract combining the button settings and their bases with a read-write GoToPage string.
 */
namespace Scripting
{
    public interface IActionPadButtonControl : IActionPadButtonSettings, IActionPadControl, IActionPadBasic, IActionPadRect, IActionPadTextSettings, IActionPadBackgroundImage, IActionPadImageAlignment, IRuntimeContentObject
    {
        string GoToPage { get; set; }
    }
}
