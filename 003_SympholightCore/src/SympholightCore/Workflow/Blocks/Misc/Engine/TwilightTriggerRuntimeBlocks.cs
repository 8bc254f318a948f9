using Torverex.Contracts.Internal.Devices;
using Torverex.Contracts.Internal.Instructions;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
   /// <summary>
   /// Raises DayTime or NightTime events from the DayTimeState boolean port.
   /// </summary>
   internal sealed class TwilightTriggerRuntimeBlock : RuntimeBlock
   {
      private readonly RuntimeDataPort<bool> twilight;
      private readonly IEventMethod dayTime;
      private readonly IEventMethod nightTime;

      private bool? isPrevDayTime;

      public TwilightTriggerRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid clientId, object uiNode, WorkflowScheduleModes scheduleMode, Guid id)
         : base(owner, notifyInitialized, TwilightTriggerBlock.Type, clientId, uiNode, scheduleMode, id)
      {
         this.twilight = this.GetPort<bool, bool>(TwilightTriggerBlock.DayTimeState);
         this.dayTime = this.GetPort(TwilightTriggerBlock.DayTime) as IEventMethod;
         this.nightTime = this.GetPort(TwilightTriggerBlock.NightTime) as IEventMethod;
      }

      #region BlockRelated

      protected override void OnPropertyChanged(RuntimeBlockProperty property)
      {
         base.OnPropertyChanged(property);
         if (property.Descriptor == TwilightTriggerBlock.OptionSwitchOnDayTime)
         {
            // Re-baselines the last seen state when the option changes, so the switch itself is
            // not treated as a day/night transition.
            this.isPrevDayTime = this.twilight.CurrentValue;
         }
      }

      private void PerformEvent(bool isDayTime)
      {
         if (isDayTime)
         {
            this.dayTime.TriggerEvent();
         }
         else
         {
            this.nightTime.TriggerEvent();
         }
      }
      
      #endregion
   }

   internal sealed class TwilightTriggerBlockFactory : RuntimeBlockFactory
   {
      private TwilightTriggerBlockFactory() : base(TwilightTriggerBlock.Type)
      {
      }

      /// <summary>
      /// Shared factory instance; the constructor is private.
      /// </summary>
      public static TwilightTriggerBlockFactory Instance = new TwilightTriggerBlockFactory();

      internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifyInitialized, Guid clientId, object uiNode, WorkflowScheduleModes scheduleMode, Guid id)
      {
         return new TwilightTriggerRuntimeBlock(model, notifyInitialized, clientId, uiNode, scheduleMode, id);
      }
   }
}
