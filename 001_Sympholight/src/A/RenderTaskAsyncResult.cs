/*
 * Wraps a RenderTask as an IAsyncResult that a task runner executes through ITask.Run. Run first
 * runs the render task if there is one, then marks completion, then invokes the callback with this
 * object. The wait handle is created lazily under syncObject, and SetCompleted signals it. Dispose
 * closes the handle under the same lock.
 */
namespace A
{
	using System;
	using System.Threading;
	using Torverex.OldRenderEngine.Engine.Core;
	using Sympholight.ContentTab.Thumbnails;

	internal sealed class RenderTaskAsyncResult : IAsyncResult, ITask, IDisposable
	{
		#region Fields

		private readonly AsyncCallback callback;

		private readonly bool completedSynchronously;

		private readonly object syncObject = new object();
		private System.Threading.ManualResetEvent waitHandle;
		/// <summary>
		/// Volatile so IsCompleted and CompletedSynchronously can read the flag without taking the
		/// lock; it is only written under syncObject.
		/// </summary>
		private volatile bool isCompleted;

		private readonly RenderTask renderTask;
		private readonly object asyncState;

		#endregion

		#region External Constructors

		public RenderTaskAsyncResult(RenderTask renderTask, bool completedSynchronously, AsyncCallback callback, object state)
		{
			this.renderTask = renderTask;
			this.completedSynchronously = completedSynchronously;
			this.callback = callback;
			this.asyncState = state;
		}

		#endregion

		#region Destructors

		~RenderTaskAsyncResult()
		{
			this.Dispose(false);
		}

		#endregion

		#region Dispose Methods

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Only an explicit Dispose releases the wait handle; the finalizer path touches no
			// other object.
			if (!disposing)
			{
				return;
			}

			object lockObject = this.syncObject;
			bool acquiredLock = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject, ref acquiredLock);
				this.waitHandle?.Close();
				this.waitHandle?.Dispose();
			}
			finally
			{
				if (acquiredLock)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		#endregion

		#region IAsyncResult Members

		public RenderTask RenderTask
		{
			get
			{
				return this.renderTask;
			}
		}

		public object AsyncState
		{
			get
			{
				return this.asyncState;
			}
		}

		public System.Threading.WaitHandle AsyncWaitHandle
		{
			get
			{
				WaitHandle result;
				object lockObject = this.syncObject;
				bool acquiredLock = false;
				try
				{
					System.Threading.Monitor.Enter(lockObject, ref acquiredLock);
					if (this.waitHandle == null)
					{
						// Created already signalled when the task has finished, so a caller that
						// asks for the handle after completion does not block.
						this.waitHandle = new ManualResetEvent(this.isCompleted);
					}

					result = this.waitHandle;
				}
				finally
				{
					if (acquiredLock)
					{
						System.Threading.Monitor.Exit(lockObject);
					}
				}

				return result;
			}
		}

		public bool CompletedSynchronously
		{
			get
			{
				// Reads false until the task finishes, whatever value the constructor received.
				return this.isCompleted ? this.completedSynchronously : false;
			}
		}

		public bool IsCompleted
		{
			get
			{
				return this.isCompleted;
			}
		}

		#endregion

		#region ITask Members

		public void Run()
		{
			RenderTask task = this.RenderTask;
			if (task != null)
			{
				task.Run();
			}

			// Completion is set before the callback runs, so the callback sees IsCompleted as true
			// and a signalled handle.
			this.SetCompleted();
			this.callback?.Invoke(this);
		}

		private void SetCompleted()
		{
			object lockObject = this.syncObject;
			bool haveLock = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject, ref haveLock);
				if (!this.isCompleted)
				{
					this.isCompleted = true;
				}
			}
			finally
			{
				if (haveLock)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			// Called outside the lock. A handle created after the flag was set starts signalled
			// anyway, so no waiter misses completion.
			this.waitHandle?.Set();
		}

		#endregion
	}
}
