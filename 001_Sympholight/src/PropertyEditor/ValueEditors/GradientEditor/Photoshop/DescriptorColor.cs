namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
    /// <summary>
    /// Base of the colours read from a Photoshop descriptor (RGB, CMYK, HSB, grayscale, Lab, book
    /// and foreground/background colours). The conversion to a colour goes by two names: the
    /// colours of this folder override <see cref="ToColor"/>, those in namespace A override
    /// <see cref="IQ"/>; each name hands on to the other, so a colour overrides one of them. As a
    /// <see cref="Color"/> of the gradient file it converts by <see cref="ToColor"/>.
    /// </summary>
    internal abstract class DescriptorColor : Color
    {
        internal override Torverex.Scripting.Compatibility.ProPhotoColor ToProPhotoColor() => ToColor();

        internal virtual Torverex.Scripting.Compatibility.ProPhotoColor ToColor() => IQ();

        internal virtual Torverex.Scripting.Compatibility.ProPhotoColor IQ() => ToColor();
    }
}
