using System;
using Torverex.Content.Model;
using Sympholight.MasterSlave.ContentModel;

namespace Sympholight.MasterSlave.Engine
{
    /// <summary>
    /// Makes the runtime object of the master/slave state; registered with the runtime content by
    /// the main window.
    /// </summary>
    public sealed class MasterSlaveStateFactory : ContentObjectFactory
    {
        public MasterSlaveStateFactory()
            : base(MasterSlaveState.Type)
        {
        }

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            return new MasterSlaveStateContentObject(owner, id, designTimeObjectIdentificator);
        }
    }
}
