using System;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// A design-time port that receives events.
    /// </summary>
    public interface IDesignTimeEventInPort : IDesignTimePort
    {
        event EventHandler InputEventExecutionRequested;
        void OnInputEventExecutionRequested();
    }
}
