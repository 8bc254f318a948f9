/*
 * Base class for view models that raise PropertyChanged, using the caller's member name as the
 * default property name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Sympholight.Timeline.Control.TimelineVM

{
    public abstract class NotifyChangeBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores and notifies only when the value differs; a null stored value always counts as a
        /// change, even when the new value is also null.
        /// </summary>
        protected virtual void SetProperty<T>(ref T storedValue, T value, [CallerMemberName] string propertyName = null)
        {
            if (storedValue == null || !storedValue.Equals(value))
            {
                storedValue = value;
                OnPropertyChanged(propertyName);
            }
        }

    }
}
