using System;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Arrangement;

namespace Sympholight.PropertyEditor.LayoutModel
{
    /// <summary>
    /// Proxy object to edit the image file of a <see cref="LayoutImage"/> as a <see cref="FilePath"/>.
    /// </summary>
    public sealed class PatchImageProxyObject
    {
        private readonly LayoutImage _target;

        /// <summary>
        /// Raised when <see cref="ImageSource"/> has been changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<FilePath>> ImageSourceChanged;

        public PatchImageProxyObject(LayoutImage target)
        {
            _target = target;
            _target.ImageSourceChanged += _onImageSourceChanged;
        }

        public FilePath ImageSource
        {
            get => _target.ImageSource == null ? null : new FilePath(_target.ImageSource);
            set => _target.ImageSource = value?.Path;
        }

        private void _onImageSourceChanged(object sender, ValueChangedEventArgs<string> e)
        {
            ImageSourceChanged?.Invoke(this, new ValueChangedEventArgs<FilePath>(
                e.OldValue == null ? null : new FilePath(e.OldValue),
                e.NewValue == null ? null : new FilePath(e.NewValue)));
        }
    }
}
