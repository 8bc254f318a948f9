using Torverex.Scripting.Compatibility;
using Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop;

namespace A
{
    /// <summary>
    /// A gradient of a GRD file whose conversion is named <see cref="IQ"/> (the noise gradient):
    /// <see cref="AGradient.ToGradient"/> hands on to it.
    /// </summary>
    internal abstract class OM : AGradient
    {
        internal abstract ProPhotoGradient IQ();

        internal override ProPhotoGradient ToGradient() => IQ();
    }
}
