namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding a time or duration in microseconds.
    /// </summary>
    public class TimePropertyDescriptor : ContentObjectPropertyDescriptor<long, long>
    {
        public TimePropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, long initialValue, string description, string category = null)
            : base(identifier, displayName, access, TimeProperty.Type, initialValue, description, category)
        {
        }
    }
}
