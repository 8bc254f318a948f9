/*
 * Keeps the Guid-keyed registry of live runtime blocks, built by factories that are registered per
 * block type, and hands execution requests to the WorkflowScheduler. Three separate locks guard
 * the blocks, the factories and the two locked events, so these areas never wait on each other.
 * Block owners raise PropertyChanged and ModelUpdated through the internal Raise methods. A timer
 * runs only while the scheduler is active, and on its ticks PeriodicEventOccurred fires about
 * every 100000 microseconds. Dispose detaches from the scheduler and disposes the timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Torverex.Base;
using Torverex.Base.Timing;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Common;
using SympholightCore.Workflow.Model;
using log4net;

namespace SympholightCore.Workflow.Engine;
public sealed class RuntimeWorkflowModel : IRuntimeWorkflowModelInternal, IDisposable
{
	public static long TimerIntervalMicros;

	private readonly object blocksLock = new object();

	private readonly ITimer timer;

	private readonly WorkflowScheduler scheduler;

	private readonly IPlatformFeatures platformFeatures;

	private readonly object factoriesLock = new object();

	private readonly object eventsLock = new object();

	private readonly ILog log = LogManager.GetLogger(A.OPS.K(4360), A.OPS.K(4373));

	/// <summary>
	/// Backing delegate for PropertyChanged. It is read and written only under eventsLock, but the
	/// handlers run outside it.
	/// </summary>
	private EventHandler<ValueEventArgs<RuntimeBlockProperty>> propertyChanged;

	private EventHandler<EventArgs> modelUpdated;

	/// <summary>
	/// Deadline in HighResolutionCounter microseconds for the next PeriodicEventOccurred. It only
	/// moves forward, in steps of 100000.
	/// </summary>
	private long nextPeriodicEventMicros;

	/// <summary>
	/// Wraps the blocks dictionary, so it shows later changes. Reading through it does not take
	/// blocksLock.
	/// </summary>
	private readonly ReadOnlyDictionary<Guid, RuntimeBlock> readOnlyBlocks;

	private readonly Dictionary<IBlockType, RuntimeBlockFactory> factories = new Dictionary<IBlockType, RuntimeBlockFactory>();

	private readonly Dictionary<Guid, RuntimeBlock> blocks = new Dictionary<Guid, RuntimeBlock>();

	IEnumerable<IRuntimeBlockInternal> IRuntimeWorkflowModelInternal.Blocks => Blocks.Values;

	public ReadOnlyDictionary<Guid, RuntimeBlock> Blocks => readOnlyBlocks;

	/// <summary>
	/// The iterator holds factoriesLock for the whole enumeration. Other threads that register or
	/// look up factories wait until the foreach ends or the enumerator is disposed.
	/// </summary>
	public IEnumerable<RuntimeBlockFactory> Factories
	{
		get
		{
			lock (factoriesLock)
			{
				foreach (RuntimeBlockFactory factory in factories.Values)
				{
					yield return factory;
				}
			}
		}
	}

	public IEnumerable<IBlockType> RegisteredTypes
	{
		get
		{
			lock (factoriesLock)
			{
				foreach (IBlockType type in factories.Keys)
				{
					yield return type;
				}
			}
		}
	}

	public bool WorkflowPaused => !scheduler.IsActive;

	public event EventHandler<ValueEventArgs<RuntimeBlockProperty>> PropertyChanged
	{
		add
		{
			lock (eventsLock)
			{
				propertyChanged += value;
			}
		}
		remove
		{
			lock (eventsLock)
			{
				propertyChanged -= value;
			}
		}
	}

	public event EventHandler<EventArgs> ModelUpdated
	{
		add
		{
			lock (eventsLock)
			{
				modelUpdated += value;
			}
		}
		remove
		{
			lock (eventsLock)
			{
				modelUpdated -= value;
			}
		}
	}

	/// <summary>
	/// A plain field-like event, not guarded by eventsLock. Handlers receive the scheduled
	/// deadline, not the actual tick time.
	/// </summary>
	public event EventHandler<long> PeriodicEventOccurred;

	public RuntimeWorkflowModel(WorkflowScheduler scheduler, IPlatformFeatures platformFeatures)
	{
		this.platformFeatures = platformFeatures;
		this.scheduler = scheduler;
		readOnlyBlocks = new ReadOnlyDictionary<Guid, RuntimeBlock>(blocks);
		timer = IoC.Get<ITimer>();
		// The ticks only poll the deadline, so the period just has to be fine enough to catch each
		// 100000-microsecond step.
		timer.Period = 25;
		timer.Tick += OnTimerTick;
		// The first periodic event is due 100000 microseconds after construction.
		nextPeriodicEventMicros = HighResolutionCounter.Microseconds + 100000L;
		// The timer is not started here. It starts only when the scheduler reports that it has
		// become active.
		this.scheduler.IsActiveChanged += OnSchedulerIsActiveChanged;
	}

	public void Dispose()
	{
		scheduler.IsActiveChanged -= OnSchedulerIsActiveChanged;
		(timer as IDisposable)?.Dispose();
	}

	public void Clear()
	{
		lock (blocksLock)
		{
			// Destroys from a snapshot so that the dictionary is not enumerated while each
			// DestroyInternal runs.
			List<RuntimeBlock> list = new List<RuntimeBlock>(blocks.Values);
			foreach (RuntimeBlock item in list)
			{
				item.DestroyInternal();
			}
			blocks.Clear();
		}
	}

	public RuntimeBlock Create(RuntimeBlockFactory factory, INotifyInitialized notifyInitialized, Guid id, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
	{
		RuntimeBlock runtimeBlock = null;
		// A null factory, or a factory that returns null, yields null and registers nothing. A
		// duplicate id makes Dictionary.Add throw after the block has already been built.
		if (factory != null)
		{
			runtimeBlock = factory.CreateRuntimeBlock(this, notifyInitialized, id, designTimeBlockIdentifier, scheduleMode, scheduleInstance);
			if (runtimeBlock != null)
			{
				lock (blocksLock)
				{
					blocks.Add(id, runtimeBlock);
				}
			}
		}
		return runtimeBlock;
	}

	public RuntimeBlock Create(INotifyInitialized notifyInitialized, IBlockType type, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
	{
		RuntimeBlock runtimeBlock = null;
		RuntimeBlockFactory runtimeBlockFactory = FindFactory(type);
		if (runtimeBlockFactory != null)
		{
			runtimeBlock = Create(runtimeBlockFactory, notifyInitialized, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance);
		}
		return runtimeBlock;
	}

	public void Remove(RuntimeBlock block)
	{
		lock (blocksLock)
		{
			// DestroyInternal runs only when the id was registered, so removing the same block
			// twice destroys it once.
			if (blocks.Remove(block.Id))
			{
				block.DestroyInternal();
			}
		}
	}

	public void RegisterBlockFactory(RuntimeBlockFactory factory)
	{
		lock (factoriesLock)
		{
			// Each type can have only one factory. To replace a factory, call
			// UnRegisterBlockFactory first.
			if (factories.ContainsKey(factory.ManufacturedType))
			{
				throw new ArgumentException(A.OPS.K(14415));
			}
			factories[factory.ManufacturedType] = factory;
		}
	}

	public void UnRegisterBlockFactory(RuntimeBlockFactory factory)
	{
		lock (factoriesLock)
		{
			// Removes by ManufacturedType, so this drops whichever factory is registered for that
			// type, even if it is a different instance.
			factories.Remove(factory.ManufacturedType);
		}
	}

	public RuntimeBlockFactory FindFactory(IBlockType type)
	{
		lock (factoriesLock)
		{
			factories.TryGetValue(type, out var value);
			return value;
		}
	}

	public RuntimeBlock FindBlock(Guid id)
	{
		lock (blocksLock)
		{
			blocks.TryGetValue(id, out var value);
			return value;
		}
	}

	public bool ScheduleBlock(RuntimeBlock block)
	{
		// Scheduling under blocksLock serializes it with Create, Remove and Clear.
		lock (blocksLock)
		{
			return scheduler.Execute(block);
		}
	}

	public bool ScheduleBlocks(IList<RuntimeBlock> blocks)
	{
		lock (blocksLock)
		{
			return scheduler.Execute(blocks);
		}
	}

	/// <summary>
	/// Drops the block from the scheduler's queue, for a block whose events pile up faster than it
	/// runs.
	/// </summary>
	internal void RemoveBlocksFromSchedulerQueue(RuntimeBlock block)
	{
		scheduler.Remove(block);
	}

	internal void RaisePropertyChanged(RuntimeBlockProperty property)
	{
		EventHandler<ValueEventArgs<RuntimeBlockProperty>> eventHandler = null;
		lock (eventsLock)
		{
			// Copies the delegate under the lock and invokes it outside, so handlers can subscribe
			// or unsubscribe without deadlocking on eventsLock.
			eventHandler = propertyChanged;
		}
		eventHandler?.Invoke(this, new ValueEventArgs<RuntimeBlockProperty>(property));
	}

	internal void RaiseModelUpdated()
	{
		EventHandler<EventArgs> eventHandler = null;
		lock (eventsLock)
		{
			eventHandler = modelUpdated;
		}
		eventHandler?.Invoke(this, EventArgs.Empty);
	}

	internal void ReportBlockFailure(RuntimeBlock block)
	{
		// Runs on a new thread so that the caller does not wait for Pause, the error display or
		// logging.
		new Thread(() =>
		{
			scheduler.Pause();
			platformFeatures.VisualizeError(true);
			log.Warn(A.OPS.K(367842) + block.DisplayName + A.OPS.K(368086));
		}).Start();
	}

	private void OnSchedulerIsActiveChanged(object sender, ValueEventArgs<bool> args)
	{
		// Keeps the periodic timer running only while the scheduler is active.
		if (args.Value)
		{
			timer.Start();
		}
		else
		{
			timer.Stop();
		}
	}

	private void OnTimerTick(object sender, EventArgs args)
	{
		long microseconds = HighResolutionCounter.Microseconds;
		if (microseconds >= nextPeriodicEventMicros)
		{
			PeriodicEventOccurred?.Invoke(this, nextPeriodicEventMicros);
			// The counter is read again after the handlers run, and the deadline advances past
			// now, so missed periods are dropped rather than replayed. Example: deadline 1000000
			// and now 1250000 gives one event with 1000000, and the next deadline becomes 1300000.
			for (microseconds = HighResolutionCounter.Microseconds; microseconds > nextPeriodicEventMicros; nextPeriodicEventMicros += 100000L)
			{
			}
		}
	}

	IRuntimeBlockInternal IRuntimeWorkflowModelInternal.FindBlock(Guid id)
	{
		return FindBlock(id);
	}
}
