namespace SympholightCore.Content.Workflow
{
    /// <summary>
    /// Messages of the content object data type.
    /// </summary>
    internal static class Strings
    {
        public const string UnableToCreatePortsForContentDataType = "Content objects can't be used for port values.";

        public const string NoDesignTimeContentAvailableForType = "Content is not initialized.";

        public const string DescriptorMustBeOfContentObjectType = "Can't create content object property descriptor from other property descriptor.";

        public const string TypeParameterMustBeAnEnumeration = "The type parameter must be an enumeration.";

        public const string DescriptorMustBeOfContentClass = "Can't create content object property descriptor from other content class.";
    }
}
