/*
 * Holds one typed value with a name and a read-only flag, and raises Changed with the new and
 * previous value whenever an assignment changes it. Initialize sets name, value and flag once, and
 * later calls are ignored. The object-typed Value lets callers that do not know T read and write
 * the same field, but it ignores writes whose runtime type is not T. Handlers are added and
 * removed without locks, and Dispose only records that it ran.
 */
using Torverex.Base.Events;
using System;

namespace SympholightCore.Backup
{
    public class AttributeAccessor<T> : IAttributeAccessor<T>, IAttributeAccessor, IDisposable
    {
        private T currentValue;

        private bool initialized;

        private string attributeName;

        private bool isReadonly;

        private readonly Type valueType;

        private AttributeChangedEventHandler<T> changed;

        private bool disposed;

        public event AttributeChangedEventHandler<T> Changed
        {
            add
            {
                // Lock-free add: read the current delegate, build the combined one, and store it
                // only if the field still holds what was read; if another thread swapped it
                // meanwhile, CompareExchange returns that newer delegate and the loop retries with
                // it.
                AttributeChangedEventHandler<T> attributeChangedEventHandler = changed;
                AttributeChangedEventHandler<T> attributeChangedEventHandler2;
                do
                {
                    attributeChangedEventHandler2 = attributeChangedEventHandler;
                    AttributeChangedEventHandler<T> value2 = (AttributeChangedEventHandler<T>)System.Delegate.Combine(attributeChangedEventHandler2, value);
                    attributeChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref changed, value2, attributeChangedEventHandler2);
                }
                while (attributeChangedEventHandler != attributeChangedEventHandler2);
            }
            remove
            {
                // Same retry pattern as add, using Delegate.Remove; removing a handler that was
                // never added leaves the list unchanged.
                AttributeChangedEventHandler<T> attributeChangedEventHandler = changed;
                AttributeChangedEventHandler<T> attributeChangedEventHandler2;
                do
                {
                    attributeChangedEventHandler2 = attributeChangedEventHandler;
                    AttributeChangedEventHandler<T> value2 = (AttributeChangedEventHandler<T>)System.Delegate.Remove(attributeChangedEventHandler2, value);
                    attributeChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref changed, value2, attributeChangedEventHandler2);
                }
                while (attributeChangedEventHandler != attributeChangedEventHandler2);
            }
        }

        public AttributeAccessor()
        {
            valueType = typeof(T);
        }

        public string Name
        {
            get
            {
                return attributeName;
            }
            set
            {
                attributeName = value;
            }
        }

        public bool IsReadonly
        {
            get
            {
                return isReadonly;
            }
            private set
            {
                isReadonly = value;
            }
        }

        public T Value
        {
            get
            {
                return currentValue;
            }
            set
            {
                // Skips the event only when the current value is non-null and Equals the new one,
                // so with a null current value every assignment fires, even null to null; for
                // non-nullable value types the null test always passes and only Equals decides.
                if (currentValue != null && currentValue.Equals(value))
                {
                    return;
                }
                // The event args are built before the field is overwritten so that they capture
                // the previous value.
                AttributeChangedEventArgs<T> e = new AttributeChangedEventArgs<T>(value, currentValue);
                currentValue = value;
                // Handlers run after the field is updated, so a handler that reads Value sees the
                // new value.
                changed?.Invoke(this, e);
            }
        }

        public Type Type
        {
            get
            {
                return valueType;
            }
        }

        object IAttributeAccessor.Value
        {
            get
            {
                return Value;
            }
            set
            {
                // The is test is false for null, so assigning null through this interface is
                // silently ignored, even for reference types.
                if (value is T)
                {
                    Value = (T)value;
                }
            }
        }

        /// <summary>
        /// Value is set through the property, so handlers already attached see Changed during
        /// initialization; for T = int, initializing with 0 raises nothing because the default 0
        /// already equals it.
        /// </summary>
        public void Initialize(string name, T value, bool readOnly = false)
        {
            if (!initialized)
            {
                Name = name;
                Value = value;
                IsReadonly = readOnly;
                initialized = true;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
