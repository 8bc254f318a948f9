/*
 * Control contract adding a read-write parent held as a raw content object.
 */
namespace Scripting
{
    public interface IActionPadControl : IActionPadBasic, IActionPadRect, IRuntimeContentObject
    {
        Torverex.Content.Model.RuntimeContentObject ActionPadParent { get; set; }
    }
}
