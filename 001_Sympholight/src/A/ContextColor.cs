/*
 * Represents a color given only by its kind, foreground or background, with no channel values. Its
 * IQ conversion always throws FeatureNotSupportedException.
 */
using System;
using Torverex.Scripting.Compatibility;
using Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop;

namespace A
{
    internal sealed class ContextColor : DescriptorColor
    {
        internal enum ColorKind
        {
            Foreground = 0,
            Background = 1
        }
        /// <summary>
        /// Set once by the constructor; the private setter keeps the kind fixed from outside the
        /// class afterwards.
        /// </summary>
        private ContextColor.ColorKind type;

        internal ContextColor(ContextColor.ColorKind type)
        {
            this.Type = type;
        }

        #region Public API

        public ColorKind Type
        {
            get { return type; }
            private set { type = value; }
        }

        #endregion

        internal override ProPhotoColor IQ()
        {
            throw new FeatureNotSupportedException(MF.IQ(150841));
        }
    }
}
