using System.ComponentModel;

namespace SympholightCore.ActionPad.Controls.ContentModel
{
    /// <summary>
    /// Page information modes; only the current page exists.
    /// </summary>
    public enum ApPageInformationMode
    {
        [Description("Current")] Current
    }
}
