/*
 * Base for objects that report property changes: SetProperty raises PropertyChanged on the calling
 * thread, while SetPropertyAsync queues it on a dispatcher chosen once in the constructor.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace Sympholight.Common
{
	public abstract class NotifyChangeBase : INotifyPropertyChanged
	{
		private readonly IDispatcherWrapper _dispatcherWrapper;

		public IDispatcherWrapper DispatcherWrapper => _dispatcherWrapper;

		protected NotifyChangeBase(IDispatcherWrapper dispatcherWrapper = null)
		{
			if (dispatcherWrapper == null)
			{
				// Without an injected wrapper, the running application's dispatcher is used;
				// outside an application, Dispatcher.CurrentDispatcher gives the constructing
				// thread's dispatcher.
				_dispatcherWrapper = Application.Current != null ? new DispatcherWrapper(Application.Current.Dispatcher) : new DispatcherWrapper(Dispatcher.CurrentDispatcher);
			}
			else
			{
				_dispatcherWrapper = dispatcherWrapper;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null, bool fireAlwaysEvent = false)
		{
			// Equal values raise nothing unless fireAlwaysEvent is set.
			if (fireAlwaysEvent || !object.Equals(storage, value))
			{
				storage = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Stores the value at once; the change is raised through the dispatcher wrapper, for values
		/// set from device threads.
		/// </summary>
		protected void SetPropertyAsync<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
		{
			if (object.Equals(storage, value))
				return;
			storage = value;
			// Goes through OnPropertyChanged, so overrides of it see these changes but not those
			// from SetProperty.
			_dispatcherWrapper.InvokeAsync(() => OnPropertyChanged(propertyName));
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
