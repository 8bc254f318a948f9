/*
 * Contract exposing the inactive image's arrangement mode as a readable and writable property.
 */
namespace Scripting
{
    public interface IActionPadImageAlignment : IRuntimeContentObject
    {
        Torverex.Content.ActionPad.Controls.ContentModel.ApArrangementMode InactiveImageArrangement { get; set; }
    }
}
