namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a time or duration in microseconds.
    /// </summary>
    public static class TimeProperty
    {
        public static readonly ValueTypePropertyType<long> Type = new ValueTypePropertyType<long>("Time");
    }
}
