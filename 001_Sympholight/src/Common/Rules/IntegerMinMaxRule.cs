namespace Sympholight.Common.Rules;
using System;
using System.Globalization;
using System.Windows.Controls;

/// <summary>
/// Class IntegerMinMaxRule.
/// </summary>
/// <seealso cref="System.Windows.Controls.ValidationRule" />
public class IntegerMinMaxRule : ValidationRule
{
    /// <summary>
    /// The minimum
    /// </summary>
    private int _min;

    /// <summary>
    /// The maximum
    /// </summary>
    private int _max;

    /// <summary>
    /// Initializes a new instance of the <see cref="IntegerMinMaxRule" /> class.
    /// </summary>
    /// <param name="min">The minimum.</param>
    /// <param name="max">The maximum.</param>
    public IntegerMinMaxRule(int min, int max)
    {
        Min = min;
        Max = max;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IntegerMinMaxRule" /> class.
    /// </summary>
    public IntegerMinMaxRule()
    {
        Min = int.MinValue;
        Max = int.MaxValue;
    }

    /// <summary>
    /// Gets or sets the minimum.
    /// </summary>
    /// <value>The minimum.</value>
    public int Min
    {
        get => _min;
        set => _min = value;
    }

    /// <summary>
    /// Gets or sets the maximum.
    /// </summary>
    /// <value>The maximum.</value>
    public int Max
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
        // A null value or a non-string value is rejected with the "value not null" message.
        if (value is not string text)
        {
            return new ValidationResult(isValid: false, errorContent: CommonStrings.Error_ValueNotNull);
        }

        try
        {
            // int.Parse uses the current culture. Empty, non-numeric or out-of-range text throws,
            // and the exception message becomes the validation error.
            var currentValue = int.Parse(s: text);

            // The bounds are inclusive. With the parameterless constructor every Int32 passes.
            if (Min > currentValue || Max < currentValue)
            {
                return new ValidationResult(isValid: false, errorContent: string.Format(format: CommonStrings.IntegerRange_Error, arg0: Min, arg1: Max));
            }

            return new ValidationResult(isValid: true, errorContent: null);
        }
        catch (Exception e)
        {
            return new ValidationResult(isValid: false, errorContent: e.Message);
        }
    }
}
