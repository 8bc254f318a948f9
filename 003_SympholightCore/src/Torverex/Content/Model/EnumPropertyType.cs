namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of an enumeration, stored by the member's name.
    /// </summary>
    public class EnumPropertyType<T> : ValueTypePropertyType<T>, IEnumPropertyTypeBase
    {
        public EnumPropertyType(string name)
            : base(name)
        {
        }
    }
}
