/*
 * Holds two workflow blocks and their factories. The first compares an incoming value with a
 * compare value and writes the boolean result; the second converts its single input to a boolean
 * or number output. Both blocks reschedule themselves through the owning model when ports,
 * connections or relevant properties change, so the next run recomputes the output. The comparison
 * block waits while either input depends on blocks that have not delivered, and hands those blocks
 * back to the engine. The converter picks its input and output ports by which ones exist.
 */
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Blocks.Logic.Model;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using BooleanDataType = A.BoolBlockDataType;
using NumberDataType = SympholightCore.Content.Workflow.DoubleDataType;
using IntegerDataType = A.Int64BlockDataType;
using TextDataType = SympholightCore.Workflow.Model.DataTypes.StringBlockDataType;
using DateDataType = SympholightCore.Content.Workflow.DateTimeDataType;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
   #region MergeWithCondition

   internal sealed class MergeWithConditionRuntimeBlock : ConditionRuntimeBlock
   {
      /// <summary>
      /// Result output; cleared when that port is removed and set again when it is created.
      /// </summary>
      private RuntimeDataPort<bool> dataPortResult;
      /// <summary>
      /// Cached from the OptionCompareOperator property on change; until that property first
      /// changes, it holds the enum's default value.
      /// </summary>
      private CompareOperator compareOperator;

      public MergeWithConditionRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid clientId, object uiNode, WorkflowScheduleModes scheduleMode, Guid id)
         : base(owner, notifyInitialized, MergeWithConditionBlock.Type, clientId, uiNode, scheduleMode, id)
      {
         this.dataPortResult = this.GetPort<bool, bool>(MergeWithConditionBlock.DataPortResult);
      }

      protected override void OnPortRemoved(RuntimePort port)
      {
         base.OnPortRemoved(port);
         if (port == this.dataPortResult)
         {
            this.dataPortResult = null;
            return;
         }

         // Removing the result port does not reschedule; other removals do, once the block still
         // has at least three ports and properties combined.
         if (this.Ports.Count + this.Properties.Count >= 3)
         {
            this.Owner.ScheduleBlock(this);
         }
      }

      protected override void OnPortCreated(RuntimePort port)
      {
         base.OnPortCreated(port);
         if (port.PortDescriptor == MergeWithConditionBlock.DataPortResult)
         {
            this.dataPortResult = (RuntimeDataPort<bool>)port;
         }

         if (this.Ports.Count + this.Properties.Count >= 3)
         {
            this.Owner.ScheduleBlock(this);
         }
      }

      protected override void OnPropertyCreated(RuntimeBlockProperty property)
      {
         if (this.Ports.Count + this.Properties.Count >= 3)
         {
            this.Owner.ScheduleBlock(this);
         }
      }

      protected override void OnPropertyRemoved(RuntimeBlockProperty property)
      {
         if (this.Ports.Count + this.Properties.Count >= 3)
         {
            this.Owner.ScheduleBlock(this);
         }
      }

      protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
      {
         this.Owner.ScheduleBlock(this);
      }

      protected override void OnPortDisconnected(RuntimePort ownPort, RuntimePort targetPort)
      {
         this.Owner.ScheduleBlock(this);
      }

      protected override void OnPropertyChanged(RuntimeBlockProperty property)
      {
         // The new operator is cached before rescheduling, because Evaluate reads the field rather
         // than the property.
         if (property.Descriptor == MergeWithConditionBlock.OptionCompareOperator)
         {
            this.compareOperator = ((RuntimeBlockProperty<CompareOperator>)property).Value;
            this.Owner.ScheduleBlock(this);
         }
         else if (property.Descriptor.Equals(MergeWithConditionBlock.OptionCompareValue.PropertyDescriptor))
         {
            this.Owner.ScheduleBlock(this);
         }
      }
      
      /// <summary>
      /// Returns false without writing the result when there is neither a compare port nor a
      /// compare property, when inputs wait on other blocks, or when conversion fails; otherwise it
      /// writes the result and returns true.
      /// </summary>
      protected override bool Evaluate(ref List<RuntimeBlock> remoteBlockList, RuntimeDataPort source)
      {
         // A compare-value port, when present, takes precedence over the compare-value property.
         RuntimeDataPort compareValuePort = this.GetPort(MergeWithConditionBlock.OptionCompareValue.Identifier) as RuntimeDataPort;
         RuntimeBlockProperty compareValueProperty = this.GetProperty(MergeWithConditionBlock.OptionCompareValue.PropertyDescriptor);

         if (compareValuePort == null && compareValueProperty == null)
         {
            return false;
         }

         object dataSource;
         List<RuntimeBlock> blocks1;
         source.GetValue(source, out dataSource, out blocks1);

         object dataCompareValue = null;
         List<RuntimeBlock> blocks2 = null;
         if (compareValuePort != null)
         {
            compareValuePort.GetValue(compareValuePort, out dataCompareValue, out blocks2);
         }

         // If either input depends on blocks that have not delivered, both lists are merged into
         // remoteBlockList and no result is written, so the engine can run those blocks first.
         if ((blocks1 != null && blocks1.Count > 0) || (blocks2 != null && blocks2.Count > 0))
         {
            remoteBlockList = new List<RuntimeBlock>();
            if (blocks1 != null)
            {
               remoteBlockList.AddRange(blocks1);
            }
            if (blocks2 != null)
            {
               remoteBlockList.AddRange(blocks2);
            }
            return false;
         }
         
         bool result = false;

         if (dataSource != null)
         {
            // The compare value is converted to the source's runtime type before comparing. For
            // example, an Int64 source with a Double compare value of 2.7 compares against 3,
            // through Convert.ChangeType's rounding. A value that cannot be converted ends
            // Evaluate with false.
            object compareValue = compareValuePort != null ? dataCompareValue : compareValueProperty.GetValue();
            IComparable comparable = dataSource as IComparable;
            object processedValue;
            try
            {
               processedValue = compareValue != null && dataSource.GetType() != compareValue.GetType()
                  ? System.Convert.ChangeType(compareValue, dataSource.GetType())
                  : compareValue;
            }
            catch (Exception)
            {
               return false;
            }

            // A null source, a source that is not IComparable or an operator not listed leaves the
            // result false, and that false is still written.
            if (comparable != null)
            {
               switch (this.compareOperator)
               {
                  case CompareOperator.SmallerThan:
                     result = comparable.CompareTo(processedValue) < 0;
                     break;
                  case CompareOperator.GreaterThan:
                     result = comparable.CompareTo(processedValue) > 0;
                     break;
                  case CompareOperator.SmallerThanOrEquals:
                     result = comparable.CompareTo(processedValue) <= 0;
                     break;
                  case CompareOperator.GreaterThanOrEquals:
                     result = comparable.CompareTo(processedValue) >= 0;
                     break;
                  case CompareOperator.Equals:
                     result = comparable.CompareTo(processedValue) == 0;
                     break;
               }
            }
         }

         this.dataPortResult.SetValueFromOwner(this, result);
         return true;
      }
   }

   internal sealed class MergeWithConditionBlockFactory : RuntimeBlockFactory
   {
      public MergeWithConditionBlockFactory() : base(MergeWithConditionBlock.Type)
      {
      }

      /// <summary>
      /// Shared instance of the factory.
      /// </summary>
      public static MergeWithConditionBlockFactory Instance = new MergeWithConditionBlockFactory();

      internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifyInitialized, Guid clientId, object uiNode, WorkflowScheduleModes scheduleMode, Guid id)
      {
         return new MergeWithConditionRuntimeBlock(model, notifyInitialized, clientId, uiNode, scheduleMode, id);
      }
   }
   
   #endregion

   #region TypeConverter

   /// <summary>
   /// Type converter block factory.
   /// </summary>
   internal class TypeConverterBlockFactory : RuntimeBlockFactory
   {
      /// <summary>
      /// Type converter block factory.
      /// </summary>
      private TypeConverterBlockFactory() : base(ConverterBlock.Type)
      {
      }

      /// <summary>
      /// Instance of type converter block factory (singleton).
      /// </summary>
      public static TypeConverterBlockFactory Instance = new TypeConverterBlockFactory();

      /// <summary>
      /// Creates instance of type converter block.
      /// </summary>
      /// <param name="model">The workflow model.</param>
      /// <param name="notifyInitialized">The initialization notifier.</param>
      /// <param name="clientId">Client ID.</param>
      /// <param name="uiNode">User interface node.</param>
      /// <param name="scheduleMode">Schedule mode.</param>
      /// <param name="id">Block ID.</param>
      /// <returns>Instance of type converter.</returns>
      internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifyInitialized, Guid clientId, object uiNode, WorkflowScheduleModes scheduleMode, Guid id)
      {
         return new TypeConverterBlock(model, notifyInitialized, clientId, uiNode, scheduleMode, id, null);
      }
   }

   /// <summary>
   /// Type converter block.
   /// </summary>
   internal class TypeConverterBlock : RuntimeBlock
   {
      /// <summary>
      /// Date and time culture settings.
      /// </summary>
      private System.Globalization.CultureInfo dateLocalization = System.Globalization.CultureInfo.CurrentCulture;

      /// <summary>
      /// Type converter block.
      /// </summary>
      /// <param name="model">The workflow model.</param>
      /// <param name="notifyInitialized">The initialization notifier.</param>
      /// <param name="clientId">Client ID.</param>
      /// <param name="uiNode">User interface node.</param>
      /// <param name="scheduleMode">Schedule mode.</param>
      /// <param name="id">Block ID.</param>
      /// <param name="networkId">Network ID.</param>
      public TypeConverterBlock(
         RuntimeWorkflowModel model,
         INotifyInitialized notifyInitialized,
         Guid clientId,
         object uiNode,
         WorkflowScheduleModes scheduleMode,
         Guid id,
         string networkId = null)
          : base(
             model,
             notifyInitialized,
             ConverterBlock.Type,
             clientId,
             uiNode,
             scheduleMode,
             id,
             networkId)
      {
      }

      /// <summary>
      /// Reads date and time format from identifier.
      /// </summary>
      /// <param name="identifier">Culture info identifier.</param>
      /// <returns>Culture info.</returns>
      public static System.Globalization.CultureInfo CharsetCultureInfo(string identifier)
      {
         // Null or empty gives the current culture, "Invariant" gives the invariant culture, and
         // any other name builds that culture without user overrides. A name the runtime does not
         // know throws, and that also falls back to the current culture.
         try
         {
            if (string.IsNullOrEmpty(identifier))
            {
               return System.Globalization.CultureInfo.CurrentCulture;
            }

            if (identifier == "Invariant")
            {
               return System.Globalization.CultureInfo.InvariantCulture;
            }

            return new System.Globalization.CultureInfo(identifier, false);
         }
         catch (Exception)
         {
            return System.Globalization.CultureInfo.CurrentCulture;
         }
      }

      #region BlockRelated

      /// <summary>
      /// Called when port was created.
      /// </summary>
      /// <param name="port">Port.</param>
      protected override void OnPortCreated(RuntimePort port)
      {
         base.OnPortCreated(port);
         
         // Adding the compare-value port or the localization port reschedules the block.
         if (port.PortDescriptor.Identifier == MergeWithConditionBlock.OptionCompareValue.Identifier)
         {
            this.RecheckIntegrity(port, null);
         }
         else if (port.PortDescriptor.Identifier == ConverterBlock.Localization.PortDescriptor.Identifier)
         {
            this.RecheckIntegrity(this.GetPort(ConverterBlock.Localization.PortDescriptor), null);
         }
      }

      /// <summary>
      /// Called when property was changed.
      /// </summary>
      /// <param name="property">Property.</param>
      protected override void OnPropertyChanged(RuntimeBlockProperty property)
      {
         base.OnPropertyChanged(property);
         // Changes to date order, date format or localization reschedule the block so the
         // conversion runs again.
         if (property.Descriptor == ConverterBlock.InputDateOrder)
         {
            this.RecheckIntegrity(property);
         }
         else if (property.Descriptor == ConverterBlock.DateTimeFormat)
         {
            this.RecheckIntegrity(property);
         }
         else if (property.Descriptor.Identifier == ConverterBlock.Localization.PropertyDescriptor.Identifier)
         {
            this.RecheckIntegrity(property);
         }
      }

      /// <summary>
      /// Runs the block again when a port or property the conversion depends on changed.
      /// </summary>
      private void RecheckIntegrity(RuntimePort port, RuntimeBlockProperty property)
      {
         // Both arguments are ignored; any call only reschedules the block, so RunInternal
         // converts again.
         this.Owner.ScheduleBlock(this);
      }

      private void RecheckIntegrity(RuntimeBlockProperty property)
      {
         this.RecheckIntegrity(null, property);
      }

      /// <summary>
      /// Converts the value of the input port the block holds into its boolean or number output.
      /// </summary>
      protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
      {
         waitingForBlocks = null;
         // The first input port that exists is used, in the order double, Int64, string, bool;
         // with no input or a null current value, the run ends without writing.
         RuntimeDataPort input = (this.GetPort(ConverterBlock.DoublePortIn.Identifier) ?? this.GetPort(ConverterBlock.Int64PortIn.Identifier) ?? this.GetPort(ConverterBlock.StringPortIn.Identifier) ?? this.GetPort(ConverterBlock.BoolPortIn.Identifier)) as RuntimeDataPort;
         if (input == null || input.CurrentValue == null)
         {
            return true;
         }

         // A bool output takes precedence over a double output; with neither, nothing is written
         // but the run still returns true.
         if (this.GetPort(ConverterBlock.BoolPortOut.Identifier) is RuntimeDataPort<bool> boolOutput)
         {
            this.Convert(input, boolOutput);
         }
         else if (this.GetPort(ConverterBlock.DoublePortOut.Identifier) is RuntimeDataPort<double> doubleOutput)
         {
            this.Convert(input, doubleOutput);
         }
         return true;
      }

      #endregion
      
      /// <summary>
      /// Numbers become true when non-zero. Text must be "True" or "False" in any letter case, or
      /// Convert.ToBoolean throws FormatException. Input types not listed leave the output
      /// untouched.
      /// </summary>
      private void Convert(RuntimeDataPort port, RuntimeDataPort<bool> output)
      {
         if (port.DataType == BooleanDataType.Instance)
         {
            // A bool input is passed through as it is.
            output.SetValueFromOwner(
               this,
               port.CurrentValue);
         }
         else if (port.DataType == NumberDataType.Instance)
         {
            bool value = System.Convert.ToBoolean((double)port.CurrentValue);
            output.SetValueFromOwner(
               this,
               value);
         }
         else if (port.DataType == IntegerDataType.Instance)
         {
            bool value = System.Convert.ToBoolean((long)port.CurrentValue);
            output.SetValueFromOwner(
               this,
               value);
         }
         else if (port.DataType == TextDataType.Instance)
         {
            bool value = System.Convert.ToBoolean((string)port.CurrentValue);
            output.SetValueFromOwner(
               this,
               value);
         }
      }

      /// <summary>
      /// Text is parsed with the current culture, so the decimal separator follows the machine
      /// settings; "1,5" reads as 1.5 under a culture that uses a comma.
      /// </summary>
      private void Convert(RuntimeDataPort port, RuntimeDataPort<double> output)
      {
         if (port.DataType == BooleanDataType.Instance)
         {
            double value = System.Convert.ToDouble((bool)port.CurrentValue);

            output.SetValueFromOwner(
               this,
               value);
         }
         else if (port.DataType == NumberDataType.Instance)
         {
            output.SetValueFromOwner(
               this,
               port.CurrentValue);
         }
         else if (port.DataType == IntegerDataType.Instance)
         {
            double value = System.Convert.ToDouble((long)port.CurrentValue);
            output.SetValueFromOwner(
               this,
               value);
         }
         else if (port.DataType == TextDataType.Instance)
         {
            double value = System.Convert.ToDouble((string)port.CurrentValue);
            output.SetValueFromOwner(
               this,
               value);
         }
         else if (port.DataType == DateDataType.Instance && port.CurrentValue is DateTime)
         {
            // Ticks are divided as long integers before conversion, giving whole milliseconds
            // since the start of year one: 15,000 ticks give 1.0, not 1.5.
            double value = System.Convert.ToDouble(((DateTime)port.CurrentValue).Ticks / 10000);
            output.SetValueFromOwner(
               this,
               value);
         }
         else if (port.DataType == DateDataType.Instance && port.CurrentValue is Torverex.Scripting.Compatibility.HdrIntensity)
         {
            // The value's text form has ';' replaced by '.' and is parsed with the invariant
            // culture, so this result does not depend on machine settings.
            string intensity = ((Torverex.Scripting.Compatibility.HdrIntensity)port.CurrentValue).ToString();
            intensity = intensity.Replace(';','.');
            double value = System.Convert.ToDouble(intensity, System.Globalization.CultureInfo.InvariantCulture);
            output.SetValueFromOwner(
               this,
               value);
         }
      }
   }
   #endregion
}
