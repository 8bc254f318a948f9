namespace Torverex.Content.Model
{
    /// <summary>
    /// The class every content class derives from: an identifier, by which scripts and clients
    /// find an object, and a display name.
    /// </summary>
    public static class BaseContentClass
    {
        public static readonly StringPropertyDescriptor PropertyIdentifier = new StringPropertyDescriptor("Identifier", "Identifier",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead | ContentObjectPropertyAccess.Inspectable,
            null, "The unique name by which scripts and clients find the object.");

        public static readonly StringPropertyDescriptor PropertyDisplayName = new StringPropertyDescriptor("DisplayName", "Display Name",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead | ContentObjectPropertyAccess.Inspectable,
            null, "The name shown to users.");

        public static readonly ContentClass Class = new ContentClass("RuntimeContentObject", "Content Object", "Base of all content objects.",
            new ContentObjectPropertyDescriptor[] { PropertyIdentifier, PropertyDisplayName }, null);
    }
}
