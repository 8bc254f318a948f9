/*
 * Runs an action on the current WPF application's dispatcher thread, silently skipping it when no
 * application exists.
 */
using System;
using System.Windows;
using Torverex.Contracts.Internal.Threading;

namespace Sympholight
{
	public sealed class WpfSyncTarget : ISynchronizationTarget
	{

		readonly object syncRoot = new object();
		public WpfSyncTarget()
		{
		}

		public void ExecuteSynchronized(Action action)
		{
			var synchronizationTarget = Application.Current?.Dispatcher;
			if (synchronizationTarget == null)
				return;

			if (synchronizationTarget.CheckAccess())
			{
				lock (this.syncRoot)
				{
					action();
				}
			}
			else
			{
				// Invoke blocks the caller until the UI thread has run the action.
				synchronizationTarget.Invoke(action);
			}
		}
	}
}
