namespace Torverex.Devices.Configuration.Attributes
{
    /// <summary>
    /// An attribute with a whole-number value that has a lowest and a highest allowed value;
    /// editors keep what they write within these bounds.
    /// </summary>
    public class IntAttributeDescriptor : AttributeDescriptor<int>
    {
        public IntAttributeDescriptor(string identifier, int defaultValue, int minValue, int maxValue)
            : base(identifier, defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public int MinValue { get; }

        public int MaxValue { get; }
    }
}
