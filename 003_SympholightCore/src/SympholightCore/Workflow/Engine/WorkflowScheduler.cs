/*
 * Runs workflow runtime blocks on one background thread per active period. WorkflowScheduler is a
 * thin null-checking wrapper that Initialize, Pause, Resume and Deinitialize drive through its
 * WorkflowSchedulerCore, and it forwards the core's active-state changes as its own event. Execute
 * calls put blocks into a graph queue under a lock and set an event that wakes the loop thread.
 * The loop takes the first root, runs it, and then attaches the predecessors it reports, removes
 * it, or queues it again. Blocks submitted while the core is stopped are dropped, except those
 * with a resume-after-pause port.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Collections;
using Torverex.Contracts.Internal.Common;

namespace SympholightCore.Workflow.Engine
{
  /// <summary>
  /// The constructor's core is never subscribed or started, so IsActive stays false until
  /// Initialize.
  /// </summary>
  public sealed class WorkflowScheduler
  {
    private WorkflowSchedulerCore _core;

    public bool IsActive { get { return _core != null && _core.IsActive; } }

    public event EventHandler<ValueEventArgs<bool>> IsActiveChanged;

    public WorkflowScheduler()
    {
      _core = new WorkflowSchedulerCore();
    }

    /// <summary>
    /// Each call builds a new core and subscribes before Start, so the core's first true
    /// notification reaches IsActiveChanged.
    /// </summary>
    public void Initialize()
    {
      _core = new WorkflowSchedulerCore();
      _core.IsActiveChanged += OnCoreIsActiveChanged;
      _core.Start();
    }

    public void Deinitialize()
    {
      // Stop runs before unsubscribing so the false notification is still forwarded; nulling the
      // field turns later calls into no-ops and makes Execute return false.
      if (_core != null)
      {
        _core.Stop();
        _core.IsActiveChanged -= OnCoreIsActiveChanged;
        _core.Dispose(); _core = null;
      }
    }

    /// <summary>
    /// The core and its subscription are kept, so Resume restarts the same core with its deferred
    /// blocks.
    /// </summary>
    public void Pause()
    {
      _core?.Stop();
    }
    public void Resume()
    {
      _core?.Start();
    }

    internal bool Execute(RuntimeBlock runtimeBlock)
    {
      return _core != null && _core.Execute(runtimeBlock);
    }

    internal void Remove(RuntimeBlock runtimeBlock)
    {
      _core?.Remove(runtimeBlock);
    }

    internal bool Execute(IList<RuntimeBlock> runtimeBlocks)
    {
      // The local copy keeps a Deinitialize on another thread from nulling the field between the
      // check and the call.
      var core = _core;
      return (core != null && core.Execute(runtimeBlocks));
    }

    private void OnCoreIsActiveChanged(object sender, ValueEventArgs<bool> e)
    {
      IsActiveChanged?.Invoke(this, e);
    }
  }

  internal sealed class WorkflowSchedulerCore : IDisposable
  {
    private readonly object _guard = new object();
    /// <summary>
    /// Guarded by _guard because both the loop thread and callers of Execute and Remove change it.
    /// </summary>
    private readonly Graph<RuntimeBlock> _workQueue = new Graph<RuntimeBlock>(false); // lock on _guard
    private System.Threading.Thread _executingThread;
    /// <summary>
    /// A manual-reset event stays set until Reset, so a Set that comes before WaitOne still keeps
    /// the loop from blocking.
    /// </summary>
    private readonly System.Threading.ManualResetEvent _signal = new System.Threading.ManualResetEvent(initialState: false);
    /// <summary>
    /// Volatile because the loop thread reads it without taking the lock.
    /// </summary>
    private volatile bool _isActive = false;
    private RuntimeBlock _currentExecutingBlock;
    private EventHandler<ValueEventArgs<bool>> _isActiveChanged;
    /// <summary>
    /// Keeps blocks submitted while stopped; as a set, a block submitted twice is kept once.
    /// </summary>
    private readonly HashSet<RuntimeBlock> _resumeAfterPauseBlocks = new HashSet<RuntimeBlock>();

    /// <summary>
    /// Only the event is released; Deinitialize calls Stop first, so the loop thread has been
    /// joined.
    /// </summary>
    public void Dispose()
    {
      _signal.Dispose();
    }

    public bool IsActive { get { return _isActive; } }

    public event EventHandler<ValueEventArgs<bool>> IsActiveChanged
    {
      add { _isActiveChanged += value; }
      remove { _isActiveChanged -= value; }
    }

    public void Start()
    {
      if (_isActive == false)
      {
        _isActive = true;
        _executingThread = new System.Threading.Thread(start: ExecutionLoop) { Name = A.OPS.K(16791) };
        _executingThread.Start();
        _isActiveChanged?.Invoke(this, new ValueEventArgs<bool>(true));
        // Each deferred block gets OnSleepMode called once, after the thread starts and the event
        // is raised, and then the set is emptied.
        foreach (var runtimeBlock in _resumeAfterPauseBlocks) { runtimeBlock.OnSleepMode(); }
        _resumeAfterPauseBlocks.Clear();
      }
    }

    /// <summary>
    /// Cancel makes a running block return sooner, and Set wakes a waiting loop. Join then blocks
    /// the caller until the thread ends, so the false event follows the last block run.
    /// </summary>
    public void Stop()
    {
      if (_isActive == true)
      {
        _isActive = false;
        _currentExecutingBlock?.Cancel();
        _signal.Set();
        lock (_guard)
        {
          _workQueue.Clear();
        }
        _executingThread.Join(); _executingThread = null;
        _isActiveChanged?.Invoke(this, new ValueEventArgs<bool>(false));
      }
    }

    /// <summary>
    /// The result is whether the core is active; while stopped, false is returned and the block is
    /// only kept if it has a resume-after-pause port.
    /// </summary>
    internal bool Execute(RuntimeBlock runtimeBlock)
    {
      if (_isActive == true)
      {
        lock (_guard)
        {
          _workQueue.Add(runtimeBlock); _signal.Set();          
        }
      }
      else
      {
        AddToResumeAfterPauseList(runtimeBlock);
      }
      return _isActive;
    }

    /// <summary>
    /// The event is set once for the whole batch, for example once for three blocks. An empty list
    /// sets nothing but still returns the active state.
    /// </summary>
    internal bool Execute(IList<RuntimeBlock> runtimeBlocks)
    {
      if (_isActive == true)
      {
        lock (_guard)
        {
          bool anythingAdded = false;
          for (int i = 0; i < runtimeBlocks.Count; i++)
          {
            _workQueue.Add(runtimeBlocks[i]);
            anythingAdded = true;
          }
          if (anythingAdded) { _signal.Set(); }
        }
      }
      else
      {
        for (int i = 0; i < runtimeBlocks.Count; i++)
        {
          AddToResumeAfterPauseList(runtimeBlocks[i]);
        }
      }
      return _isActive;
    }

    /// <summary>
    /// The lock is taken even while stopped, so removal does not depend on the active state.
    /// </summary>
    internal void Remove(RuntimeBlock runtimeBlock)
    {
      lock (_guard)
      {
        _workQueue.Remove(runtimeBlock);
      }
    }

    private void ExecutionLoop()
    {
      while (_isActive)
      {
        Graph<RuntimeBlock>.GraphNode nextNode = null;
        // Reset before checking the queue; a Set after this point keeps WaitOne from blocking. A Stop
        // whose Set came before the Reset is seen by the _isActive check, so no wake-up is lost.
        _signal.Reset();
        do
        {
          lock (_guard)
          {
            if (_workQueue.Roots.Count > 0) { nextNode = _workQueue.Roots[0]; }
          }
          // Wait only when no root was found; after waking, the queue is read again under the
          // lock.
          if (nextNode == null && _isActive) { _signal.WaitOne(); }
          // After a Stop this exits the wait loop; the inner while then does not run and the outer
          // loop ends.
          if (_isActive == false) { break; }
        } while (nextNode == null);
        while (_isActive == true && nextNode != null)
        {
          // Published so that Stop can cancel the block while RunInternal is running.
          _currentExecutingBlock = nextNode.NodeObject;
          // A block queued again from here on, while its node is still held, runs once more after
          // this run instead of being dropped with the node.
          nextNode.AddedAgain = false;
          // RunInternal reports success, any blocks that must run before this one, and whether
          // this block asks to be run again.
          var currentBlockSucceeded = nextNode.NodeObject.RunInternal(out List<RuntimeBlock> predecessors, out var resumeAfterCurrentUpdate);
          _currentExecutingBlock = null;
          if (predecessors != null && predecessors.Count > 0)
          {
            lock (_guard)
            {
              // A false result from AddPredecessors drops the block's node rather than keeping it
              // waiting.
              if (_workQueue.AddPredecessors(nextNode, predecessors) == false)
              {
                _workQueue.Remove(nextNode);
              }
              // Roots is empty when the block was removed and nothing else is queued; the loop then
              // goes back to the outer wait.
              nextNode = _workQueue.Roots.Count > 0 ? _workQueue.Roots[0] : null;
            }
          }
          else if (currentBlockSucceeded == false)
          {
            lock (_guard)
            {
              _workQueue.Remove(nextNode);
              // A failed block asking to resume is queued again and the inner loop goes on with
              // the node it is queued under now, not the removed one.
              if (resumeAfterCurrentUpdate || nextNode.AddedAgain)
              {
                if (Execute(nextNode.NodeObject)) { nextNode = _workQueue.Add(nextNode.NodeObject); }
                continue;
              }
              nextNode = null;
              if (_workQueue.Roots.Count > 0) { nextNode = _workQueue.Roots[0]; }
            }
          }
          else
          {
            lock (_guard)
            {
              _workQueue.Remove(nextNode);
              if (resumeAfterCurrentUpdate || nextNode.AddedAgain) { Execute(nextNode.NodeObject); }
            }
            // The outer loop resets the event and takes the first root again, so a block queued
            // again just above is still picked up.
            break;
          }
        }
      }
    }

    /// <summary>
    /// Checks each port and keeps the block at the first one with the attribute; for example, ports
    /// a and b with only b marked add the block when b is checked. A block with no marked port is
    /// not kept.
    /// </summary>
    private void AddToResumeAfterPauseList(RuntimeBlock runtimeBlock)
    {
      for (int i = 0; i < runtimeBlock.Ports.Count; i++)
      {
        var port = runtimeBlock.Ports[i];
        if (port.HasAttribute(Model.ResumeAfterPauseBehaviorPortAttribute.AttributeID))
        {
          _resumeAfterPauseBlocks.Add(runtimeBlock);
          break;
        }
      }
    }
  }
}
