/*
 * Fixed Japanese display strings: two item captions, for the caption and tooltip options, and two
 * group header names.
 */
namespace Sympholight.ActionPad.Controls.Assimilation
{
    public static class AssimilationGroupModel
    {
        public static readonly string ItemCaption = "キャプション(オブジェクト名が見えなくなるので注意してください)";

        public static readonly string ItemTooltips = "ツールチップ(このプロパティのオブジェクトだけ同化対象になります)";

        public static readonly string HeaderGeneral = "一般";

        public static readonly string HeaderText = "文字表示";
    }
}
