/*
 * Accepts an Action callback, through SetNotificationCallback, for notice of initialization.
 */
using System;

namespace SympholightCore.Workflow.Engine
{
    public interface INotifyInitialized
    {
        void SetNotificationCallback(Action callback);
    }
}
