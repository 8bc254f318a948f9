/*
 * Wraps a WPF Dispatcher so callers can queue work onto its thread.
 */
using System;
using System.Windows.Threading;

namespace Sympholight.Common
{
	public class DispatcherWrapper : IDispatcherWrapper
	{
		private readonly Dispatcher _dispatcher;

		public DispatcherWrapper(Dispatcher dispatcher)
		{
			if (dispatcher == null)
			{
				throw new ArgumentNullException(A.MF.IQ(267420));
			}
			_dispatcher = dispatcher;
		}

		public void InvokeAsync(Action callback)
		{
			// BeginInvoke queues the callback and returns without waiting for it to run.
			_dispatcher?.BeginInvoke(callback);
		}

		public Dispatcher CurrentDispatcher => _dispatcher;
	}
}
