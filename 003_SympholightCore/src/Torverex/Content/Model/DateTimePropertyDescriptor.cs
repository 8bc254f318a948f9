using System;

namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding a point in time.
    /// </summary>
    public class DateTimePropertyDescriptor : ContentObjectPropertyDescriptor<DateTime, DateTime>
    {
        public DateTimePropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, DateTime initialValue, string description, string category = null)
            : base(identifier, displayName, access, DateTimeProperty.Type, initialValue, description, category)
        {
        }
    }
}
