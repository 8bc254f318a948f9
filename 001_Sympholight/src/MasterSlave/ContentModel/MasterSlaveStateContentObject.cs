/*
 * Runtime object for the schema's type: it passes MasterSlaveState.Type to its base and logs each
 * property change after the base handling.
 */
using System;
using log4net;

using Torverex.Content.Model;

namespace Sympholight.MasterSlave.ContentModel
{
    internal sealed class MasterSlaveStateContentObject : RuntimeContentObject
    {
        private readonly ILog Log = LogManager.GetLogger(A.MF.IQ(4213), A.MF.IQ(6518));

        public MasterSlaveStateContentObject(RuntimeContent runtimeContent, Guid objectId, object realObject)
            : base(runtimeContent, Type, objectId, realObject)
        {
        }

        public static readonly ContentObjectType Type = MasterSlaveState.Type;

        protected override void OnPropertyChanged(RuntimeProperty property)
        {
            // The base handling runs first; a null Value concatenates into the log text as empty.
            base.OnPropertyChanged(property);

            Log.Debug(A.MF.IQ(244250) + property.Description.DisplayName + A.MF.IQ(244287) + property.Value);
        }
    }
}
