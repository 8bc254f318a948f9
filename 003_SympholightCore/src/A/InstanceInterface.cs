/*
 * Pairs an instance Guid with the live interface it is reached through.
 */
using System;
using SympholightCore.Cooperation;

namespace A
{
    internal class InstanceInterface
    {
        #region Values

        internal Guid InstanceId;
        internal LiveENet2InterfaceSympholight Interface;

        #endregion

        public InstanceInterface() { }
    }
}
