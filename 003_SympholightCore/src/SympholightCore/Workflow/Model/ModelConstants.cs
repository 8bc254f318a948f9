namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Names of the properties and ports that the designer adds to the content object input and
    /// output blocks.
    /// </summary>
    public static class ModelConstants
    {
        /// <summary>
        /// The block property naming the content object property (a StringDescriptionPair whose Id
        /// is the property's identifier) that the block reads or writes.
        /// </summary>
        public const string InputContentObjectPropertyDescriptorPropertyName = "ContentObjectPropertyDescriptor";

        /// <summary>
        /// The data port (or block property) of the input block that holds the value written to
        /// the content object property.
        /// </summary>
        public const string ValuePortName = "Value";
    }
}
