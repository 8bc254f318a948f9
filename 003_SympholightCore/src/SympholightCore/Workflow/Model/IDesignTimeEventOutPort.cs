using System;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// A design-time port that sends events.
    /// </summary>
    public interface IDesignTimeEventOutPort : IDesignTimePort
    {
        event EventHandler OutputEventExecutionRequested;
        void OnOutputEventExecutionRequested();
    }
}
