using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Sympholight.Properties;

namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary> The sl validation rule. </summary>
    internal sealed class SLValidationRule : ValidationRule
    {
        /// <summary> Initializes a new instance of the <see cref="SLValidationRule"/> class. </summary>
        public SLValidationRule()
        {
            // Validation also runs when the value is pushed to the editor, not only after the user
            // edits it.
            this.ValidatesOnTargetUpdated = true;
            this.ValidationStep = ValidationStep.UpdatedValue;
        }

        /// <summary> The validate. </summary>
        /// <param name="value"> The value. </param>
        /// <param name="cultureInfo"> The culture info. </param>
        /// <returns> The <see cref="ValidationResult"/>. </returns>
        public override ValidationResult Validate(object? value, CultureInfo? cultureInfo)
        {
            BindingExpression? binding = value as BindingExpression;

            // The value is rejected when both its string forms are empty, or when it equals the
            // resource text shown for null.
            if (binding?.DataItem is IPropertyDataAccessor accessor && (string.IsNullOrEmpty(accessor.ValueAsString)
                                                                    && string.IsNullOrEmpty(accessor.Value?.ToString()) || Resources.ObjectPropertyNullString.Equals(accessor.Value)))
            {
                return new ValidationResult(false, "Value cannot be null.");
            }

            return new ValidationResult(true, null);
        }
    }
}
