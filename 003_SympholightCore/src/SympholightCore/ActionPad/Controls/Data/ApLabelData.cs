/*
 * Holds the serializable settings of a text label control on top of its inherited rectangle data:
 * text, font, style flags, colors, background, border, font size, padding, shape and text
 * alignment. Enum-valued settings are written by name through private string members. The public
 * Thickness2D TextPadding is mirrored into a private serialized ApThickness, so the setter copies
 * each side across and an OnDeserialized hook copies the sides back after loading. The Set methods
 * assign a color or gradient, creating the holder first when it is null.
 */
using System;
using System.Runtime.Serialization;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Base.Data.Arrangement;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.ActionPad.Controls.Data
{
    [DataContract]
    public class ApLabelData : ApRectData
    {
        Thickness2D textPadding;
        public ApLabelData()
        {
            // Sets up textPadding and its serialized Padding twin, the background and the text
            // color. Border is left null until SetBorder or a loaded value supplies it.
            this.textPadding = new Thickness2D();
            this.Padding = new ApThickness();
            this.Background = new ApGradient();
            this.TextColor = new ApColor();
        }

        string text;
        /// <summary>
        /// ラベルの文字列
        /// </summary>
        [DataMember]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        string fontFamily;
        /// <summary>
        /// フォント
        /// </summary>
        [DataMember]
        public string FontFamily
        {
            get { return fontFamily; }
            set { fontFamily = value; }
        }

        bool boldText;
        /// <summary>
        /// 太字
        /// </summary>    
        [DataMember]
        public bool BoldText
        {
            get { return boldText; }
            set { boldText = value; }
        }

        bool italic;
        /// <summary>
        /// イタリック
        /// </summary>
        [DataMember]
        public bool Italic
        {
            get { return italic; }
            set { italic = value; }
        }

        ApColor textColor;
        /// <summary>
        /// 文字色
        /// </summary>
        [DataMember]
        public ApColor TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }

        /// <summary>
        /// Not serialized itself; its value travels through the private Shape string further down,
        /// as do the three text alignment and line modes.
        /// </summary>
        ApShapeMode shapeMode;
        /// <summary>
        /// シェイプ
        /// </summary>
        public ApShapeMode ShapeMode
        {
            get { return shapeMode; }
            set { shapeMode = value; }
        }

        ApHorizontalAlignmentMode textHAlignMode;
        /// <summary>
        /// 文字列(水平)の配置
        /// </summary>
        public ApHorizontalAlignmentMode TextHAlignMode
        {
            get { return textHAlignMode; }
            set { textHAlignMode = value; }
        }

        ApVerticalAlignmentMode textVAlignMode;
        /// <summary>
        /// 文字列(垂直)の配置
        /// </summary>
        public ApVerticalAlignmentMode TextVAlignMode
        {
            get { return textVAlignMode; }
            set { textVAlignMode = value; }
        }

        ApLineFormatMode textLineFormatMode;
        /// <summary>
        /// 文字列行の制御
        /// </summary>
        public ApLineFormatMode TextLineFormatMode
        {
            get { return textLineFormatMode; }
            set { textLineFormatMode = value; }
        }

        bool isEllipsis;
        /// <summary>
        /// 表示範囲をオーバーした場合は、「...」で省略
        /// </summary>
        [DataMember]
        public bool IsEllipsis
        {
            get { return isEllipsis; }
            set { isEllipsis = value; }
        }

        /// <summary>
        /// 文字部分の左右上下の余白
        /// </summary>
        public Thickness2D TextPadding
        {
            get { return textPadding; }
            set
            {
                // Only a changed value is copied through to Padding, one side at a time. This
                // needs Padding to be non-null, as the constructor leaves it.
                if (textPadding != value)
                {
                    textPadding = value;

                    var _ = textPadding;
                    // For example, assigning a Thickness2D with Left 4 and Top 2 writes 4 and 2
                    // into Padding.Left and Padding.Top, so the next serialization carries them.
                    this.Padding.Left = textPadding.Left;
                    this.Padding.Top = textPadding.Top;
                    this.Padding.Right = textPadding.Right;
                    this.Padding.Bottom = textPadding.Bottom;
                }
            }
        }

        /// <summary>
        /// Private and serialized. After loading, TextPadding is refilled from these values.
        /// </summary>
        ApThickness padding;
        /// <summary>
        /// 外枠から文字部分の左右上下の余白
        /// </summary>
        [DataMember]
        ApThickness Padding
        {
            get { return padding; }
            set { padding = value; }
        }

        /// <summary>
        /// DataContractSerializer does not run the constructor, so textPadding is rebuilt here from
        /// the loaded padding. When no padding was stored, textPadding is left as a fresh
        /// Thickness2D.
        /// </summary>
        [OnDeserialized]
        private void RestoreTextPadding(StreamingContext context)
        {
            textPadding = new Thickness2D();
            if (padding != null)
            {
                textPadding.Left = padding.Left;
                textPadding.Top = padding.Top;
                textPadding.Right = padding.Right;
                textPadding.Bottom = padding.Bottom;
            }
        }

        ApColor border;
        /// <summary>
        /// 外枠の色
        /// </summary>
        [DataMember]
        public ApColor Border
        {
            get { return border; }
            set { border = value; }
        }

        ApGradient background;
        /// <summary>
        /// 背景
        /// </summary>
        [DataMember]
        public ApGradient Background
        {
            get { return background; }
            set { background = value; }
        }

        int fontSize;
        /// <summary>
        /// フォントサイズ
        /// </summary>
        [DataMember]
        public int FontSize
        {
            get { return fontSize; }
            set { fontSize = value; }
        }

        /// <summary>
        /// Each of these four private strings stands in for one enum property when serialized. The
        /// getter writes the member name, or null for an undefined value. The setter parses
        /// case-insensitively and throws on an unknown or null name.
        /// </summary>
        [DataMember]
        string Shape
        {
            get { return Enum.GetName(typeof(ApShapeMode), ShapeMode); }
            set { ShapeMode = (ApShapeMode)Enum.Parse(typeof(ApShapeMode), (string)value, true); }
        }
        [DataMember]
        string TextHAlign
        {
            get { return Enum.GetName(typeof(ApHorizontalAlignmentMode), TextHAlignMode); }
            set { TextHAlignMode = (ApHorizontalAlignmentMode)Enum.Parse(typeof(ApHorizontalAlignmentMode), (string)value, true); }
        }
        [DataMember]
        string TextVAlign
        {
            get { return Enum.GetName(typeof(ApVerticalAlignmentMode), TextVAlignMode); }
            set { TextVAlignMode = (ApVerticalAlignmentMode)Enum.Parse(typeof(ApVerticalAlignmentMode), (string)value, true); }
        }
        [DataMember]
        string TextLineFormat
        {
            get { return Enum.GetName(typeof(ApLineFormatMode), TextLineFormatMode); }
            set { TextLineFormatMode = (ApLineFormatMode)Enum.Parse(typeof(ApLineFormatMode), (string)value, true); }
        }

        /// <summary>
        /// 背景の設定
        /// </summary>
        /// <param name="gradient">背景のプロフォト Gradient</param>
        public void SetBackground(ProPhotoGradient gradient)
        {
            if (this.Background == null)
            {
                this.Background = new ApGradient();
            }
            this.Background.Gradient = gradient;
        }

        /// <summary>
        /// 文字色の設定
        /// </summary>
        /// <param name="color">文字色のプロフォト Color</param>
        public void SetTextColor(ProPhotoColor color)
        {
            if (this.TextColor == null)
            {
                this.TextColor = new ApColor();
            }
            this.TextColor.Color = color;
        }

        /// <summary>
        /// 外枠の設定
        /// </summary>
        /// <param name="color">外枠のプロフォト Color</param>
        public void SetBorder(ProPhotoColor color)
        {
            // Border has no constructor default, so on a fresh label the first call creates the
            // ApColor before setting its Color.
            if (this.Border == null)
            {
                this.Border = new ApColor();
            }
            this.Border.Color = color;
        }
    }
}
