using System;
using System.Collections.Generic;
using System.Threading;
using Torverex.Base.Collections;
using Torverex.Contracts.Internal.Common;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
	internal sealed class PauseAndResumeWorkflowController : IDisposable
	{
		Thread thread;
		RuntimeBlock currentBlock;
		readonly object graphLock = new object();
		readonly Graph<RuntimeBlock> promotedBlocks = new Graph<RuntimeBlock>(false);
		readonly System.Threading.ManualResetEvent gotPromotedOp = new System.Threading.ManualResetEvent(false);
		volatile bool running;

		readonly HashSet<RuntimeBlock> sinceLastPausedBlocks = new HashSet<RuntimeBlock>();

		public void Dispose()
		{
			gotPromotedOp.Dispose();
		}

		public bool Running
		{
			get { return running; }
		}

		public event EventHandler<Torverex.Contracts.Internal.Common.ValueEventArgs<bool>> Resuming;

		/// <summary>
		/// The worker thread is started before the held back blocks are rechecked, so blocks
		/// resumed during the recheck are queued to it rather than held back again.
		/// </summary>
		public void Start()
		{
			if (!running)
			{
				running = true;
				thread = new System.Threading.Thread(this.DoWork) { Name = "PauseAndResumeWorkflowController" };
				thread.Start();
				if (Resuming != null)
				{
					Resuming(this, new Torverex.Contracts.Internal.Common.ValueEventArgs<bool>(true));
				}

				List<RuntimeBlock> pausedBlocks;
				lock (graphLock)
				{
					pausedBlocks = new List<RuntimeBlock>(sinceLastPausedBlocks);
					sinceLastPausedBlocks.Clear();
				}

				// see if any of these would like to be resumed in this Flow.
				foreach (var p in pausedBlocks)
				{
					p.CheckResumeAfterPauseStatus();
				}
			}
		}

		public void Stop()
		{
			if (running)
			{
				running = false;
				if (currentBlock != null)
				{
					currentBlock.StopResumeAfterPauseBehavior();
				}
				// Wakes the worker if it is waiting so that it sees running as false and exits
				// before Join.
				gotPromotedOp.Set();
				lock (graphLock)
				{
					promotedBlocks.Clear();
				}
				thread.Join();
				thread = null;
				Resuming?.Invoke(this, new ValueEventArgs<bool>(false));
			}
		}

		/// <summary>
		/// When the worker is not running, the block is only remembered if it has a resume after
		/// pause port, and it is rechecked on the next Start.
		/// </summary>
		internal bool ResumePauseBlock(RuntimeBlock block)
		{
			if (running)
			{
				lock (graphLock)
				{
					promotedBlocks.Add(block);
					gotPromotedOp.Set();
				}
			}
			else
			{
				SignalSinglePromotedBlock(block);
			}
			return running;
		}

		internal bool ResumePauseBlocks(IList<RuntimeBlock> blocks)
		{
			if (running)
			{
				lock (graphLock)
				{
					bool signal = false;
					for (int i = 0; i < blocks.Count; i++)
					{
						promotedBlocks.Add(blocks[i]);
						signal = true;
					}

					if (signal)
					{
						gotPromotedOp.Set();
					}
				}
			}
			else
			{
				for (int i = 0; i < blocks.Count; i++)
				{
					SignalSinglePromotedBlock(blocks[i]);
				}
			}
			return running;
		}

		/// <summary>
		/// Blocks are handled in dependency order: only graph roots are taken, so a block waits
		/// until all of its predecessors have been removed.
		/// </summary>
		private void DoWork()
		{
			while (running)
			{
				Graph<RuntimeBlock>.GraphNode current = null;

				// Setting the current reset event in the previous iteration can cause a race condition that causes
				// us to continually get the last item in the graph.
				gotPromotedOp.Reset();

				// Need to wait for it make sure gotPromotedOp is signaled before getting the first root, otherwise,
				// we might not have any roots to activate.
				do
				{
					lock (graphLock)
					{
						if (promotedBlocks.Roots.Count > 0)
						{
							current = promotedBlocks.Roots[0];
						}
					}
					if (current == null && running)
					{
						gotPromotedOp.WaitOne();
					}
					if (!running)
					{
						break;
					}
				} while (current == null);

				while (running && current != null)
				{
					currentBlock = current.NodeObject;
					List<RuntimeBlock> changed;
					bool signalSuccessors;
					bool done = current.NodeObject.StartResumeAfterPauseBehavior(out changed, out signalSuccessors);
					currentBlock = null;

					if (changed != null && changed.Count > 0)
					{
						// If the ResumeAfterPauseBehavior changed we need to ensure we have the latest list for the next one to be done.
						lock (graphLock)
						{
							// New predecessors go ahead of the current block, and the next root is
							// taken at once. If none could be added, the block is dropped.
							if (promotedBlocks.AddPredecessors(current, changed)==false)
							{
								promotedBlocks.Remove(current);
							}
							current = null;
							if (promotedBlocks.Roots.Count > 0)
							{
								current = promotedBlocks.Roots[0];
							}
						}
					}
					else if (done == false)
					{
						lock (graphLock)
						{
							promotedBlocks.Remove(current);
							if (signalSuccessors)
							{
								SignalSinglePromotedBlock(current.NodeObject);
								current = null;
							}
							else
							{
								current = null;
								if (promotedBlocks.Roots.Count > 0)
								{
									current = promotedBlocks.Roots[0];
								}
							}
						}
					}
					else
					{
						// When we are done loading on a block remove it from the list.
						lock (graphLock)
						{
							promotedBlocks.Remove(current);
							if (signalSuccessors)
							{
								SignalSinglePromotedBlock(current.NodeObject);
							}
						}
						// Leaves the inner loop so the event is reset and the next root is looked
						// up from the start.
						break;
					}
				}

			}
		}

		/// <summary>
		/// Only blocks with a resume after pause port are remembered; all other blocks are ignored.
		/// </summary>
		private void SignalSinglePromotedBlock(RuntimeBlock block)
		{
			for (int i = 0; i < block.Ports.Count; ++i)
			{
				if (block.Ports[i].HasAttribute(Model.ResumeAfterPauseBehaviorPortAttribute.AttributeID))
				{
					sinceLastPausedBlocks.Add(block);
					return;
				}
			}
		}
	}
}
