using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace Torverex.OldRenderEngine.MixinManagement.Implementation.BlockTypes.ContentBlock
{
    /// <summary>
    /// Design-time property holding a date and time.
    /// </summary>
    internal sealed class DateTimeDesignTimeBlockProperty : DesignTimeBlockProperty<DateTime>
    {
        public DateTimeDesignTimeBlockProperty(BlockPropertyDescriptor<DateTime, DateTime> descriptor, IDesignTimeBlock owner, DateTime value)
            : base(descriptor, owner, value)
        {
        }
    }
}
