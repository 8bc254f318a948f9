using System;
using System.Threading;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Fundamentals.Timing
{
	/// <summary>
	/// Raises Tick every Period milliseconds on a dedicated thread, catching up on the counter so
	/// that late ticks do not shift the following ones.
	/// </summary>
	[SingletonService(typeof(IHighResolutionTimer))]
	public sealed class HighResolutionTimer : IHighResolutionTimer
	{
		private volatile bool _isRunning;
		private Thread _thread;

		public int Period { get; set; } = 1;

		public bool IsRunning => _isRunning;

		public event EventHandler Tick;

		public void Start()
		{
			if (_isRunning)
				return;

			_isRunning = true;
			_thread = new Thread(Run) { IsBackground = true, Name = nameof(HighResolutionTimer), Priority = ThreadPriority.Highest };
			_thread.Start();
		}

		public void Stop()
		{
			_isRunning = false;
			if (_thread != null && _thread != Thread.CurrentThread)
				_thread.Join();
			_thread = null;
		}

		private void Run()
		{
			var next = HighResolutionCounter.Microseconds;
			while (_isRunning)
			{
				next += Period * 1000L;
				var wait = next - HighResolutionCounter.Microseconds;
				if (wait > 0)
					Thread.Sleep((int) Math.Max(1, wait / 1000));
				else if (wait < -100000)
					next = HighResolutionCounter.Microseconds;

				if (_isRunning)
					Tick?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
