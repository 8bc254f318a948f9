using System;

namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// A background image on a layout; its name is kept as Text.
    /// </summary>
    public sealed class LayoutImage : LayoutElement
    {
        public LayoutImage(Layout layout, string name, string comment, string imageSource, double width, double height, Guid id, double posX, double posY, double posZ, double pan, double tilt, double roll)
            : base(layout, id, posX, posY, posZ, pan, tilt, roll)
        {
            Text = name;
            Comment = comment;
            ImageSource = imageSource;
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
                TextChanged?.Invoke(this, new Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<string>(oldValue, value));
            }
        }

        public event EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<string>> TextChanged;

        private string _comment;

        public string Comment
        {
            get => _comment;
            set
            {
                var oldValue = _comment;
                _comment = value;
                CommentChanged?.Invoke(this, new Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<string>(oldValue, value));
            }
        }

        public event EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<string>> CommentChanged;

        private string imageSource;

        /// <summary>
        /// Raised when <see cref="ImageSource"/> took another value.
        /// </summary>
        public event EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<string>> ImageSourceChanged;

        /// <summary>
        /// The image data as stored in the show file.
        /// </summary>
        public string ImageSource
        {
            get => imageSource;
            set
            {
                if (imageSource == value)
                    return;

                var oldValue = imageSource;
                imageSource = value;
                ImageSourceChanged?.Invoke(this, new Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<string>(oldValue, value));
            }
        }

        public override double Width { get; set; }

        public override double Height { get; set; }
    }
}
