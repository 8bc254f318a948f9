/*
 * Advanced color picker contract adding a read-write ColorActionObject mapping.
 */
namespace Scripting
{
    public interface IActionPadAdvanceColorPicker : IRuntimeContentObject
    {
        Torverex.Content.ActionPad.Controls.Data.ColorActionObject MappingTo { get; set; }
    }
}
