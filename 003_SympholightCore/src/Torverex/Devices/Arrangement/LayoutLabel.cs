using System;
using Torverex.Base.Data.Arrangement;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Scripting.Compatibility;

namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// A text label on a layout.
    /// </summary>
    public sealed class LayoutLabel : LayoutElement
    {
        private string _font;
        private ProPhotoColor _foregroundColor;
        private ProPhotoColor _backgroundColor;
        private FontStyle _fontStyle;
        private FontWeight _fontWeight;

        public LayoutLabel(Layout layout, string text, string comment, double width, double height, Guid id, double posX, double posY, double posZ, double pan, double tilt, double roll)
            : base(layout, id, posX, posY, posZ, pan, tilt, roll)
        {
            Text = text;
            Comment = comment;
            Width = width;
            Height = height;
        }

        public string Text { get; set; }

        public string Comment { get; set; }

        public override double Width { get; set; }

        public override double Height { get; set; }

        public override double Depth { get; set; }

        public double FontSize { get; set; }

        public string Font
        {
            get => _font;
            set
            {
                var oldValue = _font;
                _font = value;
                FontChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<string>> FontChanged;

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public ProPhotoColor ForegroundColor
        {
            get => _foregroundColor;
            set
            {
                var oldValue = _foregroundColor;
                _foregroundColor = value;
                ForegroundColorChanged?.Invoke(this, new ValueChangedEventArgs<ProPhotoColor>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<ProPhotoColor>> ForegroundColorChanged;

        public ProPhotoColor BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                var oldValue = _backgroundColor;
                _backgroundColor = value;
                BackgroundColorChanged?.Invoke(this, new ValueChangedEventArgs<ProPhotoColor>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<ProPhotoColor>> BackgroundColorChanged;

        public FontStyle FontStyle
        {
            get => _fontStyle;
            set
            {
                var oldValue = _fontStyle;
                _fontStyle = value;
                FontStyleChanged?.Invoke(this, new ValueChangedEventArgs<FontStyle>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<FontStyle>> FontStyleChanged;

        public FontStretch FontStretch { get; set; }

        public FontWeight FontWeight
        {
            get => _fontWeight;
            set
            {
                var oldValue = _fontWeight;
                _fontWeight = value;
                FontWeightChanged?.Invoke(this, new ValueChangedEventArgs<FontWeight>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<FontWeight>> FontWeightChanged;
    }
}
