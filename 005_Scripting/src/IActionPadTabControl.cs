/*
 * Tab control contract whose ImageResolution property is typed as a tab alignment mode enum.
 */
namespace Scripting
{
    public interface IActionPadTabControl : IActionPadBasic, IActionPadGridSettings, IRuntimeContentObject
    {
        Torverex.Content.ActionPad.Controls.ContentModel.ApTabAlignmentMode ImageResolution { get; set; }
    }
}
