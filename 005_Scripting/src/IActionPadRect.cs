/*
 * Contract exposing a read-write integer ZIndex for the wrapped content object.
 */
namespace Scripting
{
    public interface IActionPadRect : IRuntimeContentObject
    {
        int ZIndex { get; set; }
    }
}
