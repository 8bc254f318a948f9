/*
 * Fader control contract adding a read-write ShowTrackBar flag to the control bases.
 */
namespace Scripting
{
    public interface IActionPadFaderControl : IActionPadControl, IActionPadBasic, IActionPadRect, IRuntimeContentObject
    {
        bool ShowTrackBar { get; set; }
    }
}
