using Torverex.Content.ActionPad.Controls.ContentModel;
using System;
using Torverex.Content.Model;

namespace SympholightCore.ActionPad
{
    /// <summary>
    /// Factory implementation to create runtime objects based on the <see cref="ApTab"/> content.
    /// </summary>
    internal class BLTabImpl : ContentObjectFactory
    {
        /// <summary>
        /// The singleton instance for the factory class.
        /// </summary>
        public static BLTabImpl Factory = new BLTabImpl();

        /// <summary>
        /// Constructor.
        /// </summary>
        public BLTabImpl() : base(ApTab.Type)
        {
        }

        /// <summary>
        /// Creates an instance of the runtime object.
        /// </summary>
        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            // ManufacturedType is the ApTab type handed to the base constructor, so every object
            // made here carries that type.
            return new ApTabImpl(owner, ManufacturedType, id, designTimeObjectIdentificator);
        }
    }
}
