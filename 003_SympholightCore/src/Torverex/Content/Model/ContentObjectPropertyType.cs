using System;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The type of a content object property: the value kept in the design-time model, the value
    /// the runtime object works with, and how the first becomes the second and is stored.
    /// </summary>
    public abstract class ContentObjectPropertyType
    {
        protected ContentObjectPropertyType(string name, Type designTimeValueType, Type runtimeValueType)
        {
            Name = name;
            DesignTimeValueType = designTimeValueType;
            RuntimeValueType = runtimeValueType;
        }

        public string Name { get; }

        public Type DesignTimeValueType { get; }

        public Type RuntimeValueType { get; }

        internal abstract DesignTimeProperty CreateDesignTimeInstance(DesignTimeContentObject owner, ContentObjectPropertyDescriptor description);

        internal abstract RuntimeProperty CreateRuntimeInstance(RuntimeContentObject owner, ContentObjectPropertyDescriptor description);

        /// <summary>
        /// Turns a design-time value into the value of the runtime property.
        /// </summary>
        internal abstract object ToRuntimeValueObject(object designTimeValue, RuntimeContent content);

        public override string ToString()
        {
            return Name;
        }
    }
}
