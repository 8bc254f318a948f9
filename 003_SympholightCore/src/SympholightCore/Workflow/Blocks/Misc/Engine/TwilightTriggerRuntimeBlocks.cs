/*
 * Turns changes of a boolean day-time input into one of two events. The block remembers the last
 * input value. Each run started by that input compares the new value with it and, on a change,
 * fires the day-time or night-time event. The OptionSwitchOnDayTime property chooses whether true
 * means day or night. The factory is a singleton with a private constructor.
 */
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
   internal sealed class TwilightTriggerRuntimeBlock : RuntimeBlock
   {
      private readonly RuntimeDataPort<bool> twilight;
      private readonly RuntimeEventOutPort dayTime;
      private readonly RuntimeEventOutPort nightTime;

      /// <summary>
      /// Null until the first input value arrives, so the first value only sets the baseline and
      /// fires nothing.
      /// </summary>
      private bool? isPrevDayTime;

      public TwilightTriggerRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid clientId, object uiNode, WorkflowScheduleModes scheduleMode, Guid id)
         : base(owner, notifyInitialized, TwilightTriggerBlock.Type, clientId, uiNode, scheduleMode, id)
      {
         this.twilight = this.GetPort<bool, bool>(TwilightTriggerBlock.DayTimeState);
         this.dayTime = this.GetPort(TwilightTriggerBlock.DayTime) as RuntimeEventOutPort;
         this.nightTime = this.GetPort(TwilightTriggerBlock.NightTime) as RuntimeEventOutPort;
      }

      #region BlockRelated

      protected override void OnPropertyChanged(RuntimeBlockProperty property)
      {
         base.OnPropertyChanged(property);
         if (property.Descriptor == TwilightTriggerBlock.OptionSwitchOnDayTime)
         {
            // Changing the option resets the baseline to the current input, so the switch itself
            // fires no event.
            this.isPrevDayTime = this.twilight.CurrentValue;
         }
      }

      /// <summary>
      /// A change of the input fires the event of the new state; the first value only sets the
      /// baseline.
      /// </summary>
      protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
      {
         waitingForBlocks = null;
         // Runs started by anything other than the day-time input leave the state alone.
         if (initiatorDescriptor == TwilightTriggerBlock.DayTimeState)
         {
            bool value = this.twilight.CurrentValue;
            if (this.isPrevDayTime.HasValue && this.isPrevDayTime.Value != value)
            {
               // Example: with the option true, a change from false to true fires DayTime; with
               // the option false, the same change fires NightTime.
               this.PerformEvent((bool)this.GetProperty(TwilightTriggerBlock.OptionSwitchOnDayTime).GetValue() ? value : !value);
            }

            this.isPrevDayTime = value;
         }

         return true;
      }

      private void PerformEvent(bool isDayTime)
      {
         if (isDayTime)
         {
            this.dayTime.Trigger();
         }
         else
         {
            this.nightTime.Trigger();
         }
      }
      
      #endregion
   }

   internal sealed class TwilightTriggerBlockFactory : RuntimeBlockFactory
   {
      private TwilightTriggerBlockFactory() : base(TwilightTriggerBlock.Type)
      {
      }

      public static TwilightTriggerBlockFactory Instance = new TwilightTriggerBlockFactory();

      internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifyInitialized, Guid clientId, object uiNode, WorkflowScheduleModes scheduleMode, Guid id)
      {
         return new TwilightTriggerRuntimeBlock(model, notifyInitialized, clientId, uiNode, scheduleMode, id);
      }
   }
}
