/*
 * Fires the trigger event once each time an astronomic event time is reached, and publishes the
 * next event time on a data port. The factory hands its DateTimeProvider to every block it
 * creates. Each block polls on the runtime timer, at most once a second, and asks the shared base
 * class whether the current minute matches the event. It turns that minute-long true into a single
 * event on the rising edge. RunInternal does no work, because the output comes from the timer
 * path.
 */
using Torverex.Base.Logging;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Astronomy;
using SympholightCore.AppConfiguration;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
   internal sealed class AstronomicTriggerBlockFactory : RuntimeBlockFactory
   {
      private readonly DateTimeProvider dateTimeProvider;
      
      public AstronomicTriggerBlockFactory(DateTimeProvider dateTimeProvider) : base(AstronomicTriggerBlock.Type)
      {
         this.dateTimeProvider = dateTimeProvider;
      }

      internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifyInitialized, Guid clientId, object uiNode, WorkflowScheduleModes scheduleMode, Guid id)
      {
         return new AstronomicTriggerRuntimeBlock(model, notifyInitialized, clientId, uiNode, this.dateTimeProvider, scheduleMode, id);
      }
   }

   internal sealed class AstronomicTriggerRuntimeBlock : AstronomicRuntimeBlock
   {
      private readonly RuntimeEventOutPort trigger;
      private readonly RuntimeObjectDataPort nextEventDateTime;

      /// <summary>
      /// Holds the counter value, in microseconds, at which the trigger last fired; a new rising
      /// edge fires only if more than one second has passed since then.
      /// </summary>
      private long nextEventTime;
      /// <summary>
      /// Counter value of the last evaluation; it limits the work in OnTimerElapsed to one pass per
      /// second.
      /// </summary>
      private long lastTimeCheck;
      /// <summary>
      /// Result of the previous evaluation, so the trigger fires only on the false-to-true edge.
      /// </summary>
      private bool lastWasActive;

      public AstronomicTriggerRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid clientId, object uiNode, DateTimeProvider dateTimeProvider, WorkflowScheduleModes scheduleMode, Guid id)
         : base(owner, notifyInitialized, AstronomicTriggerBlock.Type, clientId, uiNode, scheduleMode, id, dateTimeProvider)
      {
         this.trigger = this.GetPort(AstronomicTriggerBlock.Trigger) as RuntimeEventOutPort;
         this.nextEventDateTime = this.GetPort(AstronomicTriggerBlock.NextEventDateTime) as RuntimeObjectDataPort;
      }

      /// <summary>
      /// The next event time goes out on its port whenever it changes.
      /// </summary>
      protected override void OnNextEventTimeChanged(DateTime eventTime)
      {
         this.nextEventDateTime?.SetValueFromOwner(this, eventTime);
      }

      #region BlockRTrelated

      protected override void OnTimerElapsed(long eventTimeInMicros)
      {
         const long step = 1*1000000; // Each second

         long ticks = HighResolutionCounter.Microseconds;
         // Example: with lastTimeCheck at 5,000,000, ticks of 5,400,000 skip the pass and
         // 6,000,000 runs it; starting from zero, the first pass runs once the counter reaches one
         // second.
         if (ticks >= lastTimeCheck + step)
         {
            lastTimeCheck = ticks;

            // The base evaluation stays true for the whole matching minute, so this edge check
            // turns about sixty true passes into one event.
            bool isActive = this.EvaluateAstronomicEvents();

            if (!this.lastWasActive && isActive)
            {
               this.lastWasActive = true;

               if (ticks > this.nextEventTime + step)
               {
                  this.nextEventTime = ticks;
                  this.trigger.Trigger();
               }
            }

            if (!isActive)
            {
               this.lastWasActive = false;
            }
         }
      }
      
      protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
      {
         waitingForBlocks = null;
         return true;
      }
      
      #endregion
   }
}
