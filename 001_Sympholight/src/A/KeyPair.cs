/*
 * Holds two DescriptorKey values as a pair of public, mutable fields, assigned in the order they
 * are given.
 */
using Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop;

namespace A
{
    internal struct KeyPair
    {
        internal DescriptorKey First;
        internal DescriptorKey Second;

        internal KeyPair(DescriptorKey first, DescriptorKey second)
        {
            this.First = first;
            this.Second = second;
        }
    }
}
