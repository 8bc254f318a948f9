/*
 * Page information modes; Current is the only member, described as "Current".
 */
using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    public enum ApPageInformationMode
    {
        [Description("Current")] Current
    }
}
