using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace Torverex.OldRenderEngine.MixinManagement.Implementation.BlockTypes.ContentBlock
{
    /// <summary>
    /// Design-time property holding a time of day.
    /// </summary>
    internal sealed class DayTimeDesignTimeBlockProperty : DesignTimeBlockProperty<DateTime>
    {
        public DayTimeDesignTimeBlockProperty(BlockPropertyDescriptor<DateTime, DateTime> descriptor, IDesignTimeBlock owner, DateTime value)
            : base(descriptor, owner, value)
        {
        }
    }
}
