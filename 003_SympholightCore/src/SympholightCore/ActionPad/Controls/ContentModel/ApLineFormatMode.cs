/*
 * Text line formatting choices, single line, multi line or word wrap, each with display text.
 */
using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    public enum ApLineFormatMode
    {
        [Description("Single Line")] SingleLine,
        [Description("Multi Line")] MultiLine,
        [Description("Word Wrap")] WordWrap
    }
}
