using System;
using System.Windows.Threading;

namespace Sympholight.Common
{
	/// <summary>
	/// Queues callbacks onto a dispatcher's thread.
	/// </summary>
	public interface IDispatcherWrapper
	{
		void InvokeAsync(Action callback);

		Dispatcher CurrentDispatcher { get; }
	}
}
