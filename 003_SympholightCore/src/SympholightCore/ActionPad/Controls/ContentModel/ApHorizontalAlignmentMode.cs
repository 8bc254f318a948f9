/*
 * Horizontal alignment values marked for data contract serialization, where each EnumMember
 * serializes by member name; Description attributes give display text.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    [DataContract]
    public enum ApHorizontalAlignmentMode
    {
        [Description("Left")] [EnumMember] Left,
        [Description("Center")] [EnumMember] Center,
        [Description("Right")] [EnumMember] Right
    }
}
