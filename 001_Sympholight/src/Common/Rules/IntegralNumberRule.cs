namespace Sympholight.Common.Rules;
using System;
using System.Globalization;
using System.Windows.Controls;

/// <summary>
/// Class IntegralNumberRule.
/// </summary>
/// <seealso cref="System.Windows.Controls.ValidationRule" />
public class IntegralNumberRule : ValidationRule
{
    /// <summary>
    /// When overridden in a derived class, performs validation checks on a value.
    /// </summary>
    /// <param name="value">The value from the binding target to check.</param>
    /// <param name="cultureInfo">The culture to use in this rule.</param>
    /// <returns>ValidationResult.</returns>
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // Null or non-string input makes TryParse fail, which gives the not-numeric error. Parsing
        // uses the current culture, not the cultureInfo argument.
        if (double.TryParse(s: value as string, result: out var valueAsNumber))
        {
            // Using the C# % operator doesn't work for floating point numbers
            return Math.Abs(value: valueAsNumber - Math.Truncate(d: valueAsNumber)) < 0.000000001 ? new ValidationResult(isValid: true, errorContent: null) : new ValidationResult(isValid: false, errorContent: CommonStrings.NonInteger_Error);
        }
        else
        {
            return new ValidationResult(isValid: false, errorContent: CommonStrings.NonInteger_ErrorNotNumeric);
        }
    }
}
