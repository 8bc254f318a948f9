using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    /// <summary>
    /// Page navigation targets, first, previous, next and last, with display text in Description
    /// attributes.
    /// </summary>
    public enum ApPageMode
    {
        [Description("First Page")] First,
        [Description("Previous Page")] Previous,
        [Description("Next Page")] Next,
        [Description("Last Page")] Last
    }
}
