namespace Sympholight.Common.Rules;
using System.Globalization;
using System.Windows.Controls;

/// <summary>
/// Class NumericMinMaxRule.
/// </summary>
/// <seealso cref="System.Windows.Controls.ValidationRule" />
public class NumericMinMaxRule : ValidationRule
{
    /// <summary>
    /// The minimum
    /// </summary>
    private double _min;

    /// <summary>
    /// The maximum
    /// </summary>
    private double _max;

    /// <summary>
    /// Initializes a new instance of the <see cref="NumericMinMaxRule" /> class.
    /// </summary>
    public NumericMinMaxRule()
    {
        Min = double.MinValue;
        Max = double.MaxValue;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NumericMinMaxRule" /> class.
    /// </summary>
    /// <param name="min">The minimum.</param>
    /// <param name="max">The maximum.</param>
    public NumericMinMaxRule(double min, double max)
    {
        Min = min;
        Max = max;
    }

    /// <summary>
    /// Gets or sets the minimum.
    /// </summary>
    /// <value>The minimum.</value>
    public double Min
    {
        get => _min;
        set => _min = value;
    }

    /// <summary>
    /// Gets or sets the maximum.
    /// </summary>
    /// <value>The maximum.</value>
    public double Max
    {
        get => _max;
        set => _max = value;
    }

    /// <summary>
    /// When overridden in a derived class, performs validation checks on a value.
    /// </summary>
    /// <param name="value">The value from the binding target to check.</param>
    /// <param name="cultureInfo">The culture to use in this rule.</param>
    /// <returns>ValidationResult.</returns>
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        if (value is not string text)
        {
            // Null or non-string input is rejected before parsing.
            return new ValidationResult(isValid: false, errorContent: CommonStrings.Error_ValueNotNull);
        }

        // Parsing uses the current culture, not the cultureInfo argument.
        if (double.TryParse(s: text, result: out var currentValue))
        {
            // The bounds are inclusive. NaN text parses and fails neither comparison, so it
            // passes.
            if (currentValue < Min || currentValue > Max)
            {
                // The integer-range error message is reused here for decimal bounds.
                return new ValidationResult(isValid: false, errorContent: string.Format(format: CommonStrings.IntegerRange_Error, arg0: Min, arg1: Max));
            }

            return new ValidationResult(isValid: true, errorContent: null);
        }
        else
        {
            return new ValidationResult(isValid: false, errorContent: CommonStrings.NonInteger_ErrorNotNumeric);
        }
    }
}
