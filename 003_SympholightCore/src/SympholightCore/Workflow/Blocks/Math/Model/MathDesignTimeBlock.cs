using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Math.Model
{
    /// <summary>
    /// Base of the design-time blocks of the Math category.
    /// </summary>
    internal abstract class MathDesignTimeBlock : DesignTimeBlock
    {
        protected MathDesignTimeBlock(IDesignTimeWorkflowModel model, IBlockType type, double x, double y, Guid registrationIdentifier,
            Guid cloningToken, WorkflowScheduleModes scheduleMode, Guid id)
            : base(model, type, x, y, registrationIdentifier, cloningToken, scheduleMode, id)
        {
        }
    }
}
