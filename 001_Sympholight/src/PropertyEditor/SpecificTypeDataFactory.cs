using System;
using System.Collections;
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Sympholight.PropertyEditor.SystemModel;

namespace Sympholight.PropertyEditor
{
    /// <summary> The specific type data factory. </summary>
    public abstract class SpecificTypeDataFactory
    {
        /// <summary> The refresh needed. </summary>
        private EventHandler? _refreshNeeded;

        /// <summary> Gets the viable types. </summary>
        /// <returns> The <see cref="IEnumerable{Type}"/>. </returns>
        public abstract IEnumerable<Type> GetViableTypes();

        /// <summary> Gets the properties. </summary>
        /// <param name="value">   The value. </param>
        /// <param name="options"> The options. </param>
        /// <returns> The <see cref="IList{IPropertyDataAccessor}"/>. </returns>
        public abstract IList<IPropertyDataAccessor> GetProperties(object? value, DataFactoryOptions options);

        /// <summary> Occurs when refresh needed. </summary>
        public event EventHandler RefreshNeeded
        {
            add
            {
                // Uses the same lock-free compare-and-swap subscription loop as
                // GenericDataFactory.
                EventHandler handler = this._refreshNeeded!;
                EventHandler assumedHandler;
                do
                {
                    assumedHandler = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(assumedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._refreshNeeded, newHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
            remove
            {
                EventHandler handler = this._refreshNeeded!;
                EventHandler assumedHandler;
                do
                {
                    assumedHandler = handler;
                    EventHandler newHandler = (EventHandler?)Delegate.Remove(assumedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._refreshNeeded, newHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
        }

        /// <summary> Sets the visible. </summary>
        /// <param name="showDisplayName"> The show display name. </param>
        public virtual void SetShowIdentifier(bool showDisplayName)
        {
        }

        /// <summary> Sets the filter. </summary>
        /// <param name="filter"> The filter. </param>
        public virtual void SetFilter(string filter)
        {
        }

        /// <summary> Sets the main subject. </summary>
        /// <param name="subject"> The subject. </param>
        public virtual void SetMainSubject(object? subject)
        {
        }

        /// <summary> Sets the main subjects. </summary>
        /// <param name="subjects"> The subjects. </param>
        public virtual void SetMainSubjects(object[] subjects)
        {
        }

        /// <summary> The on refresh needed. </summary>
        protected virtual void OnRefreshNeeded()
        {
            // Derived factories call this to make GenericDataFactory rebuild the grid.
            this._refreshNeeded?.Invoke(this, EventArgs.Empty);
        }
    }
}
