namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a byte.
    /// </summary>
    public static class ByteProperty
    {
        public static readonly ValueTypePropertyType<byte> Type = new ValueTypePropertyType<byte>("Byte");
    }
}
