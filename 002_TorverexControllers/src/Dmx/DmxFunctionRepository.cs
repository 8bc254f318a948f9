/*
 * Runs every registered DMX controller from a high-resolution timer, calling ProcessNextTick on
 * each with the current microsecond counter. The timer starts once the repository holds a
 * controller and stops when the last one is removed. Changes to the controller list spin-wait
 * until a running tick finishes, and each change increments SetupIndex.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using Torverex.Fundamentals;
using Torverex.Fundamentals.DependencyInjection;
using Torverex.Fundamentals.Memory;
using Torverex.Fundamentals.Timing;
using Torverex.DistributedData;

namespace Torverex.Controllers.Dmx
{
	[SingletonService(typeof(FunctionRepository))]
	public sealed class DmxFunctionRepository : FunctionRepository<IDmxController>, IDisposable
   {
	   public const int DmxUniverseBufferLength = 3072;
	   
	   private readonly IHighResolutionTimer _timer;

	   private volatile bool _inTimerCallback;
	   private          bool _isDisposed;

	   private int _setupIndex;

	   public int SetupIndex => _setupIndex;
	   
	   public DmxFunctionRepository(IHighResolutionTimer timer)
	   {
		   _timer = timer;
		   _timer.Period = 1;
		   _timer.Tick += HandleTimerTick;
	   }

	   public void Dispose()
	   {
		   _isDisposed = true;
	   }
	   
	   public void IncrementSetupIndex()
	   {
		   Interlocked.Increment(ref _setupIndex);
	   }
	   
		protected override void OnBeforeItemChange()
		{
			if(_isDisposed)
				return;
			
			SpinWait spinWait = default;
			// Waits out a tick that is already past its IsChanging checks, so the list is not
			// changed under the loop.
			while (_inTimerCallback)
			{
				spinWait.SpinOnce();
			}
		}
      
		protected override void OnAfterItemChange(int objectsCount)
		{
			if(_isDisposed)
				return;

			// If we didn't have any objects and we received another object, start the timer, if we removed the last
			// item, we can stop the timer.
			if (objectsCount > 0 && !_timer.IsRunning)
				_timer.Start();
			else if (objectsCount == 0)
				_timer.Stop();

			Interlocked.Increment(ref _setupIndex);
		}
		
      private void HandleTimerTick(object sender, EventArgs e)
      {
	      if(IsChanging)
		      return;
	      
         _inTimerCallback = true;
			// Checked again after raising the flag, because a change that began between the first
			// check and the flag would otherwise run alongside this tick.
			if(IsChanging)
			{
				_inTimerCallback = false;
				return;
			}
			
			var currentTime = HighResolutionCounter.Microseconds;
			for(int i = 0, count = Objects.Count; i < count; i++)
			{
				Objects[i].ProcessNextTick(currentTime);
			}

         _inTimerCallback = false;
      }
   }
}
