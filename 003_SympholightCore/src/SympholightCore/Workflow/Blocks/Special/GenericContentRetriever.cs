/*
 * Tracks one content object by id in a RuntimeContent model and holds a reference to it. It raises
 * ValueChanged when that object is added or removed, or when the model's collection is reset. The
 * constructor fetches the current instance and subscribes to ContentChanged; Release drops the
 * object and unsubscribes. The RetrievedObject setter releases the previous object before storing
 * the new one, so at most one reference is held. Swaps happen under _sync, and events are raised
 * after the lock is left.
 */
using Torverex.Base.Utils;
using Torverex.Content.Model;
using System;
using System.Collections.Specialized;

namespace SympholightCore.Workflow.Blocks.Special
{
    internal sealed class GenericContentRetriever<T>
        where T : RuntimeContentObject
    {
        private readonly Guid _id;
        /// <summary>
        /// Guards swaps of _retrievedObject. The handler's lock nests with the setter's lock on the
        /// same object, which Monitor allows because it is re-entrant.
        /// </summary>
        private readonly object _sync = new object();
        private T _retrievedObject;
        private readonly RuntimeContent _runtimeContentModel;
        public RuntimeContent RuntimeContentModel { get { return _runtimeContentModel; } }

        public GenericContentRetriever(RuntimeContent runtimeContentModel, Guid id)
        {
            if (runtimeContentModel == null)
            {
                // Throws ArgumentException, not ArgumentNullException.
                throw new ArgumentException("The run time content model may not be null.");
            }

            _id = id;
            _runtimeContentModel = runtimeContentModel;

            // The initial value goes through the setter, which has nothing to release yet.
            RetrievedObject = this.FetchRuntimeObject(id);

            RuntimeContentModel.ContentChanged += this.HandlecontentChanged;
        }

        #region public api

        /// Fires when this retriever comes up with a different object
        public event System.EventHandler<ValueChangedEventArgs<T>> ValueChanged;

        /// The object that was retrieved
        public T RetrievedObject
        {
            get
            {
                return _retrievedObject;
            }

            private set
            {
                lock (_sync)
                {
                    var oldRetrievedObject = _retrievedObject as RuntimeContentObject;
                    oldRetrievedObject?.Release();

                    _retrievedObject = value;
                }
            }
        }

        /// Release this object.
        public void Release()
        {
            // Setting default releases the held object; unsubscribing afterwards stops further
            // ValueChanged events.
            this.RetrievedObject = default;
            RuntimeContentModel.ContentChanged -= this.HandlecontentChanged;
        }
        #endregion

        private T FetchRuntimeObject(Guid id)
        {
            // The cast throws InvalidCastException when the stored instance is not a T.
            return (T)RuntimeContentModel.GetInstance(id, true);
        }

        #region Model Event Listeners
        private void HandlecontentChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Check if our object has been added or removed

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Check if the new object is our object
                    for (var i = 0; i < e.NewItems.Count; ++i)
                    {
                        var newItem = (RuntimeContentObject)e.NewItems[i];
                        if (newItem.ID == _id)
                        {
                            // fire changed event
                            T oldRetrievedObject;
                            T newRetrievedObject;
                            lock (_sync)
                            {
                                oldRetrievedObject = RetrievedObject;
                                // The setter releases the old object before ValueChanged is
                                // raised, so handlers receive an already released old value.
                                RetrievedObject = (T)newItem;
                                newRetrievedObject = RetrievedObject;
                            }
                            // Raised outside the lock so handlers can call back into the retriever
                            // without holding _sync.
                            ValueChanged?.Invoke(this, new ValueChangedEventArgs<T>(oldRetrievedObject, newRetrievedObject));
                            return;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Check if the removed object is our object
                    for (var i = 0; i < e.OldItems.Count; ++i)
                    {
                        var oldItem = (Guid)e.OldItems[i];

                        if (oldItem == _id)
                        {
                            // fire changed event

                            T oldRetrievedObject;
                            lock (_sync)
                            {
                                oldRetrievedObject = RetrievedObject;
                                RetrievedObject = default;
                            }
                            ValueChanged?.Invoke(this, new ValueChangedEventArgs<T>(oldRetrievedObject, default));
                            return;
                        }
                    }
                    break;
                // A reset clears the object and raises ValueChanged even when nothing was held;
                // the object is not fetched again.
                case NotifyCollectionChangedAction.Reset:
                    T oldObject;
                    lock (_sync)
                    {
                        oldObject = RetrievedObject;
                        RetrievedObject = default;
                    }
                    ValueChanged?.Invoke(this, new ValueChangedEventArgs<T>(oldObject, default));
                    break;
                default:
                    // Replace and Move are not handled and throw.
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion
    }
}
