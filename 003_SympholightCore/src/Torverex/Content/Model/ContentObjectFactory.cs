using System;

namespace Torverex.Content.Model
{
    /// <summary>
    /// Makes the runtime objects of one content object type; registered with the runtime content.
    /// </summary>
    public abstract class ContentObjectFactory
    {
        protected ContentObjectFactory(ContentObjectType manufacturedType)
        {
            ManufacturedType = manufacturedType;
        }

        public ContentObjectType ManufacturedType { get; }

        /// <summary>
        /// Creates the runtime object for the design-time object <paramref name="designTimeObjectIdentificator"/>.
        /// </summary>
        public abstract RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator);
    }
}
