using System;
using Torverex.Content.Model;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Tells that the target instance made for a content object has left the workflow model,
    /// because the content object was removed or the content was cleared.
    /// </summary>
    internal sealed class InstancesChangedEventArgs : EventArgs
    {
        public InstancesChangedEventArgs(TargetInstance targetInstance, DesignTimeContentObject contentObject)
        {
            TargetInstance = targetInstance;
            ContentObject = contentObject;
        }

        public TargetInstance TargetInstance { get; }

        public DesignTimeContentObject ContentObject { get; }
    }
}
