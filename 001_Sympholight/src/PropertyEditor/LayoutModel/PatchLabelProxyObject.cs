using System;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Base.Data.Arrangement;
using Torverex.Devices.Arrangement;
using Torverex.Scripting.Compatibility;
using Sympholight.Common.Utils;
using Color = System.Windows.Media.Color;
using FontFamily = System.Windows.Media.FontFamily;

namespace Sympholight.PropertyEditor.LayoutModel
{
    /// <summary>
    /// Proxy object to read and write several properties of <see cref="LayoutLabel"/>.
    /// </summary>
    public sealed class PatchLabelProxyObject
    {
        private readonly LayoutLabel _target;

        /// <summary>
        /// Raised when <see cref="ForegroundColor"/> has been changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<Color>> ForegroundColorChanged;

        /// <summary>
        /// Raised when <see cref="BackgroundColor"/> has been changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<Color>> BackgroundColorChanged;

        /// <summary>
        /// Raised when <see cref="Bold"/> has been changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<bool>> BoldChanged;

        /// <summary>
        /// Raised when <see cref="Italic"/> has been changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<bool>> ItalicChanged;

        /// <summary>
        /// Raised when <see cref="Underline"/> has been changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<bool>> UnderlineChanged;

        /// <summary>
        /// Raised when <see cref="Strikeout"/> has been changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<bool>> StrikeoutChanged;

        /// <summary>
        /// Raised when <see cref="Font"/> has been changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<FontFamily>> FontChanged;

        /// <summary>
        /// Creates a <see cref="PatchLabelProxyObject"/>-object.
        /// </summary>
        /// <param name="target">Editable <see cref="LayoutLabel"/>-object.</param>
        public PatchLabelProxyObject(LayoutLabel target)
        {
            // The proxy subscribes to every change event of the target, so it stays reachable for
            // as long as the target does; nothing here unsubscribes.
            _target = target;
            _target.BackgroundColorChanged += _onBackgroundColorChanged;
            _target.ForegroundColorChanged += _onForegroundColorChanged;
            _target.FontStyleChanged += _onFontStyleChanged;
            _target.FontWeightChanged += _onFontWeightChanged;
            _target.FontChanged += _onFontChanged;
        }

        /// <summary>
        /// Gets or sets <see cref="Color"/> of background.
        /// </summary>
        public Color BackgroundColor
        {
            // Colours are converted on every read and write, so the proxy holds no colour state
            // and always reflects the target.
            get => ProPhotoHelper.ToColor(_target.BackgroundColor);
            set => _target.BackgroundColor = ProPhotoHelper.FromColor(value);
        }

        /// <summary>
        /// Gets or sets <see cref="Color"/> of foreground.
        /// </summary>
        public Color ForegroundColor
        {
            get => ProPhotoHelper.ToColor(_target.ForegroundColor);
            set => _target.ForegroundColor = ProPhotoHelper.FromColor(value);
        }

        /// <summary>
        /// Gets or sets boldness of text-displaying.
        /// </summary>
        public bool Bold
        {
            // Bold is true only for exactly FontWeight.Bold; any other weight reads as false, and
            // clearing Bold sets Normal rather than the previous weight.
            get => _target.FontWeight == FontWeight.Bold;
            set => _target.FontWeight = value ? FontWeight.Bold : FontWeight.Normal;
        }

        /// <summary>
        /// Gets or sets italic of text-displaying.
        /// </summary>
        public bool Italic
        {
            get => (_target.FontStyle & FontStyle.Italic).HasFlag(FontStyle.Italic);
            set
            {
                if (value)
                {
                    // Only the italic bit is set or cleared, so underline and strikeout in the
                    // same FontStyle value are kept.
                    _target.FontStyle |= FontStyle.Italic;
                    return;
                }
                _target.FontStyle &= ~FontStyle.Italic;
            }
        }

        /// <summary>
        /// Gets or sets strikeout of text-displaying.
        /// </summary>
        public bool Strikeout
        {
            get => _target.FontStyle.HasFlag(FontStyle.Strikeout);
            set
            {
                if (value)
                {
                    // Only the strikeout bit is set or cleared, so italic and underline are kept.
                    _target.FontStyle |= FontStyle.Strikeout;
                    return;
                }
                _target.FontStyle &= ~FontStyle.Strikeout;
            }
        }

        /// <summary>
        /// Gets or sets underline of text-displaying.
        /// </summary>
        public bool Underline
        {
            get => _target.FontStyle.HasFlag(FontStyle.Underline);
            set
            {
                if (value)
                {
                    // Only the underline bit is set or cleared, so italic and strikeout are kept.
                    _target.FontStyle |= FontStyle.Underline;
                    return;
                }
                _target.FontStyle &= ~FontStyle.Underline;
            }
        }

        /// <summary>
        /// Gets or sets font of text-displaying.
        /// </summary>
        public FontFamily Font
        {
            // A new FontFamily is built from the stored family name on each read, so two reads
            // return different instances.
            get => new FontFamily(_target.Font);
            // The family is stored as its string form, which is what the getter and the change
            // handler pass back to the FontFamily constructor.
            set => _target.Font = value.ToString();
        }

        /// <summary>
        /// The target reports font changes as strings; these are wrapped as FontFamily objects so
        /// subscribers see the same type as the Font property.
        /// </summary>
        private void _onFontChanged(object sender, ValueChangedEventArgs<string> e)
        {
            FontChanged?.Invoke(this, new ValueChangedEventArgs<FontFamily>(new FontFamily(e.OldValue), new FontFamily(e.NewValue)));
        }

        private void _onForegroundColorChanged(object sender, ValueChangedEventArgs<ProPhotoColor> e)
        {
            // Target colours are converted to WPF colours before the event is raised again under
            // this proxy as sender.
            _onForegroundColorChanged(new ValueChangedEventArgs<Color>(ProPhotoHelper.ToColor(e.OldValue), ProPhotoHelper.ToColor(e.NewValue)));
        }

        private void _onBackgroundColorChanged(object sender, ValueChangedEventArgs<ProPhotoColor> e)
        {
            _onBackgroundColorChanged(new ValueChangedEventArgs<Color>(ProPhotoHelper.ToColor(e.OldValue), ProPhotoHelper.ToColor(e.NewValue)));
        }

        private void _onFontWeightChanged(object sender, ValueChangedEventArgs<FontWeight> e)
        {
            // The flag is taken from the new weight only.
            var boldEnabled = e.NewValue.HasFlag(FontWeight.Bold);
            BoldChanged?.Invoke(this, new ValueChangedEventArgs<bool>(boldEnabled ? false : true, boldEnabled));
        }

        /// <summary>
        /// One target FontStyle change raises all three style events, in the order italic,
        /// underline, strikeout, even if only one bit changed.
        /// </summary>
        private void _onFontStyleChanged(object sender, ValueChangedEventArgs<FontStyle> e)
        {
            var italicEnabled = e.NewValue.HasFlag(FontStyle.Italic);
            ItalicChanged?.Invoke(this, new ValueChangedEventArgs<bool>(italicEnabled ? false : true, italicEnabled));

            var underlinedEnabled = e.NewValue.HasFlag(FontStyle.Underline);
            UnderlineChanged?.Invoke(this, new ValueChangedEventArgs<bool>(underlinedEnabled ? false : true, underlinedEnabled));

            var strikeoutEnabled = e.NewValue.HasFlag(FontStyle.Strikeout);
            StrikeoutChanged?.Invoke(this, new ValueChangedEventArgs<bool>(strikeoutEnabled ? false : true, strikeoutEnabled));
        }

        private void _onForegroundColorChanged(ValueChangedEventArgs<Color> eventArgs)
        {
            ForegroundColorChanged?.Invoke(this, eventArgs);
        }

        private void _onBackgroundColorChanged(ValueChangedEventArgs<Color> eventArgs)
        {
            BackgroundColorChanged?.Invoke(this, eventArgs);
        }
    }
}
