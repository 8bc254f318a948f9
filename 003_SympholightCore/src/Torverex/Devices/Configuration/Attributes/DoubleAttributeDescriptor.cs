namespace Torverex.Devices.Configuration.Attributes
{
    /// <summary>
    /// An attribute with a number value that has a lowest and a highest allowed value; editors
    /// keep what they write within these bounds.
    /// </summary>
    public class DoubleAttributeDescriptor : AttributeDescriptor<double>
    {
        public DoubleAttributeDescriptor(string identifier, double defaultValue, double minValue, double maxValue)
            : base(identifier, defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public double MinValue { get; }

        public double MaxValue { get; }
    }
}
