namespace Torverex.Content.Model.Attributes
{
    /// <summary>
    /// A check a property's new value must pass before it is set; the property editor refuses a
    /// value that fails it, with <see cref="ValidationErrorMessage"/> and the check's detail.
    /// </summary>
    public sealed class ContentObjectPropertyValueValidationAttribute : ContentObjectPropertyAttribute
    {
        public const int AttributeID = 4;

        /// <summary>
        /// True when <paramref name="value"/> may be set; otherwise <paramref name="error"/> says why.
        /// </summary>
        public delegate bool ValueValidator(object value, out string error);

        public ContentObjectPropertyValueValidationAttribute(ValueValidator validationFunction, string validationErrorMessage = null)
            : base(AttributeID)
        {
            ValidationFunction = validationFunction;
            ValidationErrorMessage = validationErrorMessage;
        }

        public ValueValidator ValidationFunction { get; }

        public string ValidationErrorMessage { get; }
    }
}
