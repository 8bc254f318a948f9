using System;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Misc.Runtime
{
    /// <summary>
    /// Creates the runtime blocks of the random pulse generator (GlintRandomPulseGenBlockType).
    /// </summary>
    internal sealed class GlintRandomPulseGenRuntimeBlockFactory : RuntimeBlockFactory
    {
        public static GlintRandomPulseGenRuntimeBlockFactory Instance = new GlintRandomPulseGenRuntimeBlockFactory();

        private GlintRandomPulseGenRuntimeBlockFactory()
            : base(GlintRandomPulseGenBlockType.Type)
        { }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized declarer, Guid instanceId, object owner, WorkflowScheduleModes scheduleModes, Guid scheduleId)
        {
            return new GlintRandomPulseGenRuntimeBlock(workflow, declarer, instanceId, owner, scheduleModes, scheduleId);
        }
    }
}
