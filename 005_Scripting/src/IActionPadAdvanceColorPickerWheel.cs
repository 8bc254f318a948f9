/*
 * Color wheel contract adding a read-write integer ring width to the wrapped object.
 */
namespace Scripting
{
    public interface IActionPadAdvanceColorPickerWheel : IRuntimeContentObject
    {
        int RingWidth { get; set; }
    }
}
