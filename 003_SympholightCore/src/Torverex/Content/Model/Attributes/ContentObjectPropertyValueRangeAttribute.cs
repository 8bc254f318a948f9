namespace Torverex.Content.Model.Attributes
{
    /// <summary>
    /// The range a numeric property's value is kept in.
    /// </summary>
    public sealed class ContentObjectPropertyValueRangeAttribute : ContentObjectPropertyAttribute
    {
        public const int AttributeID = 3;

        public ContentObjectPropertyValueRangeAttribute(double minimum, double maximum)
            : base(AttributeID)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public double Minimum { get; }

        public double Maximum { get; }

        /// <summary>
        /// The same limits as <see cref="Minimum"/> and <see cref="Maximum"/>, under the names the
        /// property editors read.
        /// </summary>
        public double Min => Minimum;

        public double Max => Maximum;
    }
}
