/*
 * Serves as the base for property-grid proxies that raise PropertyChanged and drop all subscribers
 * when disposed. The event's backing delegate is updated with a lock-free compare-and-swap loop,
 * so subscriptions made from several threads at once are not lost.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using Sympholight.Annotations;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    public abstract class DeviceDataProxy : INotifyPropertyChanged, IDisposable
    {
        protected bool _isDisposed;

        protected DeviceDataProxy()
        {
        }

        /// <summary>
        /// Disposes of the resources (other than memory) used by the current instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes of the resources (other than memory) used by the current instance.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the first Dispose(true) clears the subscribers and marks the instance disposed;
            // Dispose(false) changes nothing, so a later Dispose(true) still runs.
            if (_isDisposed == false)
            {
                if (disposing)
                {
                    _localPropertyChanged = null;
                    
                    _isDisposed = true;
                }
            }
        }

        private PropertyChangedEventHandler _localPropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Retry loop: the combined delegate is installed only if the field still holds the
                // snapshot; otherwise CompareExchange returns the newer delegate and the combine
                // is redone against it.
                var handler = _localPropertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    var newHandler = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange(ref _localPropertyChanged, newHandler, comparand);
                }
                while ((object)handler != comparand);
            }

            remove
            {
                // This mirrors add but uses Delegate.Remove; removing a handler that was never
                // added leaves the list unchanged.
                var handler = _localPropertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    var newHandler = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange(ref _localPropertyChanged, newHandler, comparand);
                }
                while ((object)handler != comparand);
            }
        }
    
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // The field is read only once, so a concurrent removal of the last handler cannot null
            // it between the check and the call; propertyName defaults to the calling member's
            // name.
            _localPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
