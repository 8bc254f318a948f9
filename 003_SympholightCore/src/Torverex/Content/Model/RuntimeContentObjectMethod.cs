namespace Torverex.Content.Model
{
    /// <summary>
    /// A method of a runtime content object, as scripts and workflows call it.
    /// </summary>
    public sealed class RuntimeContentObjectMethod
    {
        internal RuntimeContentObjectMethod(RuntimeContentObject owner, ContentObjectMethodDescriptor description)
        {
            OwnerObject = owner;
            Description = description;
        }

        public RuntimeContentObject OwnerObject { get; }

        public ContentObjectMethodDescriptor Description { get; }

        /// <summary>
        /// Calls the method with its arguments in order; out arguments are written back into
        /// <paramref name="arguments"/>. Returns the result, or null for a method without one.
        /// </summary>
        public object Invoke(params object[] arguments)
        {
            return OwnerObject.InvokeMethod(Description, arguments ?? new object[0]);
        }
    }
}
