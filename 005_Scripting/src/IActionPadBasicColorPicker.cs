/*
 * Basic color picker contract exposing a read-write Hsv string on the wrapped object.
 */
namespace Scripting
{
    public interface IActionPadBasicColorPicker : IRuntimeContentObject
    {
        string Hsv { get; set; }
    }
}
