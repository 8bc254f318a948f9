using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using Torverex.Scripting.Compatibility;
using System.Windows;

namespace Sympholight.PropertyEditor.ValueEditors.HdrIntensityEditor.GradientEditor
{
    /// <summary>
    /// A property editor for the intersitiy gradient type.
    /// </summary>
    public class IntensityGradientPropertyEditor : ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor
    {
        /// <summary>
        /// The <see cref="DataTemplate" /> key.
        /// </summary>
        static ComponentResourceKey dataTemplateKey;

        /// <summary>
        /// Initializes a new <see cref="IntensityGradientPropertyEditor" />.
        /// </summary>
        public IntensityGradientPropertyEditor()
        {
            // Binds this editor to properties of type IntensityGradient, so the grid picks it for
            // those properties only.
            this.PropertyType = typeof(IntensityGradient);
        }

        /// <summary>
        /// Gets or sets the value editor data template to use for editing the <see cref="PropertyEditor.Value" /> of the <see cref="PropertyEditor" />.<br />
        /// The default is <c>null</c>.
        /// </summary>
        /// <value>
        /// The data template used to edit the <see cref="PropertyEditor.Value" /> of the <see cref="PropertyEditor" />.
        /// </value>
        public override DataTemplate ValueTemplate
        {
            get
            {
                // Always null, so the template comes only from ValueTemplateKey; a direct template
                // cannot take its place.
                return null;
            }
            // Assignments are ignored, so the key-based template cannot be replaced through this
            // setter.
            set
            {
            }
        }
        /// <summary>
        /// Gets or sets the resource identifier for the value editor <see cref="DataTemplate" /> to use for editing the <see cref="PropertyEditor.Value" /> of the <see cref="PropertyEditor" />.<br />
        /// The default is <c>null</c>.
        /// </summary>
        /// <value>
        /// The resource identifier for the value editor <see cref="DataTemplate" /> to use for editing the <see cref="PropertyEditor.Value" /> of the <see cref="PropertyEditor" />.
        /// </value>
        public override object ValueTemplateKey
        {
            // The key is built once on first read and cached in a static field, so every instance
            // returns the same key and one resource lookup serves them all. The owning type and
            // the string must match the key the template resource is declared with, or no template
            // is found.
            get { return dataTemplateKey ?? (dataTemplateKey = new ComponentResourceKey(typeof(Sympholight.PropertyEditor.ValueEditors.HdrIntensityEditor.GradientEditor.IntensityGradientPropertyEditor), "IntensityGradientPropertyEditorTemplateHash251")); }
        }
        /// <summary>
        /// Gets or sets a template selector with custom logic for applying a <see cref="DataTemplate" /> to use for editing the <see cref="PropertyEditor.Value" /> of the <see cref="PropertyEditor" />.<br />
        /// The default is <c>null</c>.
        /// </summary>
        /// <value>
        /// A template selector with custom logic for applying a <see cref="DataTemplate" /> to use for editing the <see cref="PropertyEditor.Value" /> of the <see cref="PropertyEditor" />.
        /// </value>
        public override System.Windows.Controls.DataTemplateSelector ValueTemplateSelector
        {
            get
            {
                // Always null, so no selector can take precedence over the keyed template.
                return null;
            }
            // Assignments are ignored; a selector set here has no effect.
            set
            {
            }
        }
    }
}
