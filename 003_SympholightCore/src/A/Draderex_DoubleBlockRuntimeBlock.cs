/*
 * Supplies the runtime side of the converter block: a single shared factory builds
 * ConverterRuntimeBlock instances for ConverterBlock.Type, and the block turns the value of one
 * data port into a bool or a double on another. Each conversion helper tests the source port's
 * data type against a fixed list of type objects in order and writes the converted value through
 * SetValueFromOwner. A source type that matches none of them writes nothing.
 */
using SympholightCore.Workflow.Blocks.Misc;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Globalization;

namespace A
{
    internal class ConverterBlockFactory : RuntimeBlockFactory
    {
        
        /// <summary>
        /// The one shared factory, assigned by the static constructor; the private constructor
        /// keeps other code from making more.
        /// </summary>
        public static ConverterBlockFactory Instance;

        static ConverterBlockFactory()
        {
            Instance = new ConverterBlockFactory();
        }

        private ConverterBlockFactory()
            : base(ConverterBlock.Type)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializer, Guid id, object toolboxItem, WorkflowScheduleModes scheduleMode, Guid parentId)
        {
            return new ConverterRuntimeBlock(model, initializer, id, toolboxItem, scheduleMode, parentId);
        }
    }

    internal partial class ConverterRuntimeBlock : RuntimeBlock
    {
        public ConverterRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializer, Guid blockId, object toolboxItem, WorkflowScheduleModes scheduleMode, Guid parentId, string id = null)
            : base(model, initializer, ConverterBlock.Type, blockId, toolboxItem, scheduleMode, parentId, id)
        {
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);
            // Reacts only to the port whose identifier equals the key from EHC.H(112052); the
            // Int64PortIn port is then passed to base.EA with no second port.
            if (port.PortDescriptor.Identifier == EHC.H(112052))
            {
                base.EA(GetPort<long, long>((DataPortDescriptor<long, long>)ConverterBlock.Int64PortIn), (RuntimePort)null);
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            // Only a change of InputDateOrder goes on to EA; every other property stops at the
            // base handler.
            if (property.Descriptor == ConverterBlock.InputDateOrder)
            {
                EA(property);
            }
        }

        /// <summary>
        /// The checks stop at the first match. The first branch passes the value on as it is. A
        /// double or long gives true for any nonzero value, so 0.0 gives false. A string must read
        /// "True" or "False" in any letter case, or Convert throws FormatException; a null string
        /// gives false.
        /// </summary>
        private void SetBoolFromPort(RuntimeDataPort source, RuntimeDataPort<bool> target)
        {
            if (source.DataType == WZE.lt)
            {
                target.SetValueFromOwner(this, source.CurrentValue);
                return;
            }
            if (source.DataType == RZE.lw)
            {
                target.SetValueFromOwner(this, Convert.ToBoolean((double)source.CurrentValue));
                return;
            }
            if (source.DataType == LZE.lv)
            {
                target.SetValueFromOwner(this, Convert.ToBoolean((long)source.CurrentValue));
                return;
            }
            if (source.DataType == PZE.lx)
            {
                target.SetValueFromOwner(this, Convert.ToBoolean((string)source.CurrentValue));
            }
        }
		
        /// <summary>
        /// Uses the same dispatch as SetBoolFromPort, plus two CZE.lk cases chosen by the boxed
        /// value's runtime type. The string branch parses with the current culture and throws on
        /// text it cannot read.
        /// </summary>
        private void SetDoubleFromPort(RuntimeDataPort source, RuntimeDataPort<double> target)
        {
            if (source.DataType == WZE.lt)
            {
                target.SetValueFromOwner(this, Convert.ToDouble((bool)source.CurrentValue));
                return;
            }
            if (source.DataType == RZE.lw)
            {
                target.SetValueFromOwner(this, source.CurrentValue);
                return;
            }
            if (source.DataType == LZE.lv)
            {
                target.SetValueFromOwner(this, Convert.ToDouble((long)source.CurrentValue));
                return;
            }
            if (source.DataType == PZE.lx)
            {
                target.SetValueFromOwner(this, Convert.ToDouble((string)source.CurrentValue));
                return;
            }
            if (source.DataType == CZE.lk && source.CurrentValue is DateTime)
            {
                // Ticks count 100-nanosecond units, so dividing by 10000 gives whole milliseconds
                // and long division drops the rest: 15,000 ticks become 1, then 1.0.
                target.SetValueFromOwner(this, Convert.ToDouble(((DateTime)source.CurrentValue).Ticks / 10000));
                return;
            }
            if (source.DataType == CZE.lk && source.CurrentValue is Torverex.Scripting.Compatibility.HdrIntensity)
            {
                // The text form has ';' swapped for '.' and is parsed with the invariant culture,
                // so the text "2;5" becomes 2.5.
                target.SetValueFromOwner(this, Convert.ToDouble(((Torverex.Scripting.Compatibility.HdrIntensity)source.CurrentValue).ToString().Replace(';', '.'), CultureInfo.InvariantCulture));
            }
        }
    }
}
