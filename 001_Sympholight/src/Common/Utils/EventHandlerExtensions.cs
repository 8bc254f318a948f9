using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Sympholight.Common.Utils
{
    /// <summary>
    /// Helpers for lists of weakly held EventHandlers, so subscribers can be collected while still
    /// registered.
    /// </summary>
    internal sealed class EventHandlerExtensions
    {
        /// <summary>
        /// Invokes all live handlers of the list and removes the collected ones.
        /// </summary>
        internal static Action<List<WeakReference>> CallWeakReferenceHandlers = handlers =>
        {
            if (handlers != null)
            {
                // Live handlers are copied out before any are invoked, so a handler that changes
                // the list during the call does not disturb this iteration.
                EventHandler[] callees = new EventHandler[handlers.Count];
                int count = 0;

                // Iterates backwards so RemoveAt does not shift the indices still to be visited.
                // As a result, callees end up in reverse list order.
                for (int i = handlers.Count - 1; i >= 0; i--)
                {
                    EventHandler handler = handlers[i].Target as EventHandler;
                    if (handler == null)
                    {
                        handlers.RemoveAt(i);
                    }
                    else
                    {
                        callees[count] = handler;
                        count++;
                    }
                }

                for (int i = 0; i < count; i++)
                {
                    // Handlers receive a null sender.
                    callees[i](null, EventArgs.Empty);
                }
            }
        };

        /// <summary>
        /// Subscribes all live handlers of the list to CommandManager.RequerySuggested.
        /// </summary>
        internal static Action<List<WeakReference>> AddHandlersToRequerySuggested = handlers =>
        {
            handlers?.ForEach(handlerRef =>
            {
                EventHandler handler = handlerRef.Target as EventHandler;
                if (handler != null)
                {
                    CommandManager.RequerySuggested += handler;
                }
            });
        };

        /// <summary>
        /// Unsubscribes all live handlers of the list from CommandManager.RequerySuggested.
        /// </summary>
        internal static Action<List<WeakReference>> RemoveHandlersFromRequerySuggested = handlers =>
        {
            handlers?.ForEach(handlerRef =>
            {
                EventHandler handler = handlerRef.Target as EventHandler;
                if (handler != null)
                {
                    CommandManager.RequerySuggested -= handler;
                }
            });
        };

        /// <summary>
        /// Removes the given handler and all collected handlers from the list.
        /// </summary>
        internal static Action<List<WeakReference>, EventHandler> RemoveWeakReferenceHandler = (handlers, handler) =>
        {
            if (handlers != null)
            {
                // Backwards for the same reason as above. Every entry equal to the handler is
                // removed, not just the first one.
                for (int i = handlers.Count - 1; i >= 0; i--)
                {
                    EventHandler existingHandler = handlers[i].Target as EventHandler;
                    if (existingHandler == null || existingHandler == handler)
                    {
                        handlers.RemoveAt(i);
                    }
                }
            }
        };

        /// <summary>
        /// Adds an EventHandler reference to the list using WeakReference.
        /// The EventHandler may not be called if it has no other references.
        /// </summary>
        internal static void AddWeakReference(ref List<WeakReference> list, EventHandler handler)
        {
            // -1 means a new list gets the default capacity.
            AddWeakReference(ref list, handler, -1);
        }

        /// <summary>
        /// Adds an EventHandler reference to the list using WeakReference.
        /// The EventHandler may not be called if it has no other references.
        /// </summary>
        internal static void AddWeakReference(ref List<WeakReference> list, EventHandler handler, Int32 defaultListSize)
        {
            // The list is created lazily. That is why it is passed by ref, so the caller's field
            // receives the new list.
            if (list == null)
            {
                list = (defaultListSize > 0) ? new List<WeakReference>(defaultListSize) : new List<WeakReference>();
            }

            list.Add(new WeakReference(handler));
        }
    }
}
