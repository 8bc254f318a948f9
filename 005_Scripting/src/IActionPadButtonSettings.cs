/*
 * Shared button settings contract over the control bases, adding a read-write Enable flag.
 */
namespace Scripting
{
    public interface IActionPadButtonSettings : IActionPadControl, IActionPadBasic, IActionPadRect, IActionPadTextSettings, IActionPadBackgroundImage, IActionPadImageAlignment, IRuntimeContentObject
    {
        bool Enable { get; set; }
    }
}
