using System;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// What a port does when the workflow resumes after a pause; tested as bit flags.
    /// </summary>
    [Flags]
    public enum ResumeAfterPauseBehavior
    {
        PushPortValue = 1,
        ScheduleBlock = 2
    }
}
