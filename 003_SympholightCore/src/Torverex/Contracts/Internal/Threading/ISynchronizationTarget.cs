using System;

namespace Torverex.Contracts.Internal.Threading
{
    /// <summary>
    /// The thread that owns the models: actions that touch them are run through it, one at a time,
    /// and ExecuteSynchronized returns when the action has run.
    /// </summary>
    public interface ISynchronizationTarget
    {
        void ExecuteSynchronized(Action action);
    }
}
