using Torverex.Base.Persistence;
using Torverex.OldRenderEngine.Engine.Core;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.WebTouch
{
    /// <summary>
    /// Pauses the engine while the model changes and resumes it afterwards.
    /// </summary>
    internal sealed class EngineModelObserver : IModelObserver
    {
        /// <summary>
        /// The engine that is paused and resumed.
        /// </summary>
        private readonly EngineCore engine;

        /// <summary>
        /// The initializing constructor.
        /// </summary>
        /// <param name="engine">The engine that is paused and resumed.</param>
        public EngineModelObserver(EngineCore engine)
        {
            this.engine = engine;
        }

        public void BeforePrepareModelChange()
        {
            // Nothing to do here
        }

        public void PrepareModelChange()
        {
            // The engine is paused here and resumed only in NotifyResynchronizeCompleted, so the
            // two calls must stay paired.
            engine.Pause();
        }

        public bool Resynchronize()
        {
            // Returning true reports that resynchronization succeeded and lets the change
            // complete.
            return true;
        }

        public void NotifyResynchronizeCompleted()
        {
            engine.Resume();
        }

        public bool PrepareSaveToStream()
        {
            return true;
        }

        public void NotifySaveToStreamCompleted()
        {
            // Nothing to do here
        }
    }

    /// <summary>
    /// An engine module that fires timed dispatcher commands.
    /// </summary>
    internal class DispatcherCommandTimingModule : EngineModule
    {
        #region construction and destruction

        /// <summary>
        /// The module name passed to the base class is a fixed string; changing it changes how the
        /// module is identified.
        /// </summary>
        public DispatcherCommandTimingModule() : base(@"SympholightWebApi.DispatcherCommandTimingModule.0x0f8f76c8")
        {
            this.timingApprox = new SortedList<ulong, List<TimedDispatcherCommand>>();
        }

        #endregion construction and destruction

        #region public members

        /// <summary>
        /// Several commands may share a tick; they are kept in one list and fire in the order they
        /// were added.
        /// </summary>
        public void AddCommand(ulong tick, TimedDispatcherCommand command)
        {
            lock (timingApprox)
            {
                if (timingApprox.ContainsKey(tick))
                {
                    timingApprox[tick].Add(command);
                }
                else
                {
                    timingApprox.Add(tick, new List<TimedDispatcherCommand>(new TimedDispatcherCommand[] { command }));
                }
            }
        }

        /// <summary>
        /// Removing a tick drops every command queued for it; an unknown tick is ignored.
        /// </summary>
        public void RemoveCommands(ulong tick)
        {
            lock (timingApprox)
            {
                timingApprox.Remove(tick);
            }
        }

        /// <inheritdoc/>
        public override void Initialize()
        {
            // Do nothing for this module
        }

        /// <inheritdoc/>
        public override void Deinitialize()
        {
            lock (timingApprox)
            {
                this.timingApprox.Clear();
            }
        }

        /// <inheritdoc/>
        public override void UpdateStage(StageState state)
        {
            // Intentionally left empty.
        }

        /// <inheritdoc/>
        public override void RenderOutput(StageState state)
        {
            // Intentionally left empty.
        }

        /// <inheritdoc/>
        public override void DispatchOutput(long outputTime, StageState state)
        {
            // Intentionally left empty.
        }

        /// <inheritdoc/>
        public override StageStateDetail CreateStageStateDetail()
        {
            // this module requires no stage state info.
            return null;
        }

        /// <inheritdoc/>
        public override void BeginStateDetailInit()
        {
            // Intentionally left empty.
        }

        /// <inheritdoc/>
        public override void InitStageStateDetail(StageState state)
        {
            List<ulong> keysToDelete = new List<ulong>();
            lock (timingApprox)
            {
                foreach (KeyValuePair<ulong, List<TimedDispatcherCommand>> keyValuePair in timingApprox)
                {
                    // Every tick at or below the output time fires, so ticks missed between calls
                    // still fire once, each command receiving its own scheduled tick rather than
                    // the current time.
                    if ((ulong)state.OutputTime >= keyValuePair.Key)
                    {
                        foreach (TimedDispatcherCommand command in keyValuePair.Value)
                        {
                            // Commands fire while the lock is held, so a command that calls
                            // AddCommand or RemoveCommands from another thread would wait until
                            // this loop ends.
                            command.Fire(keyValuePair.Key);
                        }
                        keysToDelete.Add(keyValuePair.Key);
                    }
                }
                // Keys are collected first and removed afterwards because a SortedList cannot be
                // changed while it is being enumerated.
                for (int i = 0; i < keysToDelete.Count; i++)
                {
                    this.timingApprox.Remove(keysToDelete[i]);
                }
            }
        }

        /// <inheritdoc/>
        public override void EndStateDetailInit()
        {
            // Intentionally left empty.
        }

        #endregion public members

        #region private members

        /// <summary>
        /// The commands to fire, sorted by their tick.
        /// </summary>
        private readonly SortedList<ulong, List<TimedDispatcherCommand>> timingApprox;

        #endregion private members
    }
}
