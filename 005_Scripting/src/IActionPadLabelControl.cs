/*
 * Label control contract adding a read-write BorderColor color to the control bases.
 */
namespace Scripting
{
    public interface IActionPadLabelControl : IActionPadControl, IActionPadBasic, IActionPadRect, IRuntimeContentObject
    {
        Torverex.Scripting.Compatibility.ProPhotoColor BorderColor { get; set; }
    }
}
