using Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop;

namespace A
{
    /// <summary>
    /// Two keys held together as a value type.
    /// </summary>
    internal struct KeyPair
    {
        internal SM First;
        internal SM Second;

        internal KeyPair(SM first, SM second)
        {
            this.First = first;
            this.Second = second;
        }
    }
}
