/*
 * Stores the settings of a noise gradient: its name, seed, transparency and color-restriction
 * flags, smoothness, color space, and minimum and maximum arrays, with no validation of any of
 * them. Every value is fixed after construction, because the name is readonly and the other
 * properties have private setters. Converting the gradient through IQ always throws
 * FeatureNotSupportedException.
 */
using System;
using Torverex.Scripting.Compatibility;
using Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop;

namespace A
{
    internal sealed class NoiseGradient : OM
    {
        private readonly String name;
        private Int32 seed;
        private Boolean hasTransparency;
        private Boolean hasRestrictedColors;
        private Int32 smoothness;
        private DescriptorKey colorSpace;
        /// <summary>
        /// Both arrays are stored by reference, and the getters return the same instances, so any
        /// change the caller makes after construction shows through.
        /// </summary>
        private Int32[] minimumValues;
        private Int32[] maximumValues;

        public NoiseGradient(String name, Int32 seed, Boolean hasTransparency, Boolean hasRestrictedColors, Int32 smoothness, DescriptorKey colorSpace, Int32[] minimumValues, Int32[] maximumValues)
        {
            this.name = name;
            this.Seed = seed;
            this.HasTransparency = hasTransparency;
            this.HasRestrictedColors = hasRestrictedColors;
            this.Smoothness = smoothness;
            this.ColorSpace = colorSpace;
            // Null arrays and arrays of different lengths are accepted as given.
            this.MinimumValues = minimumValues;
            this.MaximumValues = maximumValues;
        }

        #region Public API

        public String Name
        {
            get { return name; }
        }
        public Int32 Seed
        {
            get { return seed; }
            private set { seed = value; }
        }
        public Boolean HasTransparency
        {
            get { return hasTransparency; }
            private set { hasTransparency = value; }
        }
        public Boolean HasRestrictedColors
        {
            get { return hasRestrictedColors; }
            private set { hasRestrictedColors = value; }
        }
        public Int32 Smoothness
        {
            get { return smoothness; }
            private set { smoothness = value; }
        }
        public DescriptorKey ColorSpace
        {
            get { return colorSpace; }
            private set { colorSpace = value; }
        }
        public Int32[] MinimumValues
        {
            get { return minimumValues; }
            private set { minimumValues = value; }
        }
        public Int32[] MaximumValues
        {
            get { return maximumValues; }
            private set { maximumValues = value; }
        }

        #endregion

        public override String ToString()
        {
            // A null Name adds nothing to the prefix, because string concatenation treats null as
            // empty.
            return MF.IQ(150739) + Name;
        }

        internal override ProPhotoGradient IQ()
        {
            // Every call throws, so any code that converts gradients has to handle noise gradients
            // on its own path.
            throw new FeatureNotSupportedException(MF.IQ(150772));
        }
    }
}
