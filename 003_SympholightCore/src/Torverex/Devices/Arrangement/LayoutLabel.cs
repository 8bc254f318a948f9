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

        private string _text;

        public string Text
        {
            get => _text;
            set
            {
                var oldValue = _text;
                _text = value;
                TextChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<string>> TextChanged;

        private string _comment;

        public string Comment
        {
            get => _comment;
            set
            {
                var oldValue = _comment;
                _comment = value;
                CommentChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<string>> CommentChanged;

        private double _width;

        public override double Width
        {
            get => _width;
            set
            {
                var oldValue = _width;
                _width = value;
                WidthChanged?.Invoke(this, new ValueChangedEventArgs<double>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<double>> WidthChanged;

        private double _height;

        public override double Height
        {
            get => _height;
            set
            {
                var oldValue = _height;
                _height = value;
                HeightChanged?.Invoke(this, new ValueChangedEventArgs<double>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<double>> HeightChanged;

        public override double Depth { get; set; }

        private double _fontSize;

        public double FontSize
        {
            get => _fontSize;
            set
            {
                var oldValue = _fontSize;
                _fontSize = value;
                FontSizeChanged?.Invoke(this, new ValueChangedEventArgs<double>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<double>> FontSizeChanged;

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

        private HorizontalAlignment _horizontalAlignment;

        public HorizontalAlignment HorizontalAlignment
        {
            get => _horizontalAlignment;
            set
            {
                var oldValue = _horizontalAlignment;
                _horizontalAlignment = value;
                HorizontalAlignmentChanged?.Invoke(this, new ValueChangedEventArgs<HorizontalAlignment>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<HorizontalAlignment>> HorizontalAlignmentChanged;

        private VerticalAlignment _verticalAlignment;

        public VerticalAlignment VerticalAlignment
        {
            get => _verticalAlignment;
            set
            {
                var oldValue = _verticalAlignment;
                _verticalAlignment = value;
                VerticalAlignmentChanged?.Invoke(this, new ValueChangedEventArgs<VerticalAlignment>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<VerticalAlignment>> VerticalAlignmentChanged;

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

        private FontStretch _fontStretch;

        public FontStretch FontStretch
        {
            get => _fontStretch;
            set
            {
                var oldValue = _fontStretch;
                _fontStretch = value;
                FontStretchChanged?.Invoke(this, new ValueChangedEventArgs<FontStretch>(oldValue, value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<FontStretch>> FontStretchChanged;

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
