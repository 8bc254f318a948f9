/*
 * Two page addressing kinds, Absolute and Relative, each with display text.
 */
using System.ComponentModel;

namespace SympholightCore.Workflow.Blocks.ActionPad.Model
{
    public enum GoToPageType
    {
        [Description("Absolute")] Absolute,
        [Description("Relative")] Relative
    }
}
