/*
 * Text settings contract exposing a read-write TextEndEllipsis flag on the wrapped object.
 */
namespace Scripting
{
    public interface IActionPadTextSettings : IRuntimeContentObject
    {
        bool TextEndEllipsis { get; set; }
    }
}
