// Stand-in for the product's renderer (Torverex.OldRenderEngine).
using System;
using Torverex.Content.Model;

namespace Torverex.OldRenderEngine.Sequencer.Engine
{
    /// <summary>
    /// Makes runtime objects that only hold their property values, for types the renderer
    /// stand-in gives no behaviour of their own.
    /// </summary>
    public class PlainContentObjectFactory : ContentObjectFactory
    {
        public PlainContentObjectFactory(ContentObjectType manufacturedType)
            : base(manufacturedType)
        {
        }

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            return new RuntimeContentObject(owner, ManufacturedType, id, designTimeObjectIdentificator);
        }
    }
}
