using System;
using Torverex.Content.Model;

namespace SympholightCore.ContentModel
{
    /// <summary>
    /// Stand-in: base of the factories of content objects that are not in this source tree.
    /// CoreLifetimeManager registers them by name; each registers the object's type (named after
    /// the object, without properties) so the program starts and shows holding the object load.
    /// The object does nothing.
    /// </summary>
    internal sealed class StandInContentObjectFactory : ContentObjectFactory
    {
        public StandInContentObjectFactory(string name)
            : base(new ContentObjectType(name, name, new ContentClass(name, name, "Stand-in: not in this source tree.", new ContentObjectPropertyDescriptor[0], null)))
        {
        }

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            return new RuntimeContentObject(owner, ManufacturedType, id, designTimeObjectIdentificator);
        }
    }
}
