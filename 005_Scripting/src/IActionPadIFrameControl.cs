/*
 * IFrame control contract adding a read-write URL string to the control bases.
 */
namespace Scripting
{
    public interface IActionPadIFrameControl : IActionPadControl, IActionPadBasic, IActionPadRect, IRuntimeContentObject
    {
        string URL { get; set; }
    }
}
