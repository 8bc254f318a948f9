using System.Collections.Generic;
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Control
{
    sealed partial class AND : RuntimeBlock
    {
        readonly RuntimeDataPort<bool> _OutPort;
        bool _Inverted;
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator,
            out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            // Null means no upstream block is pending; a list means the output is left as it is
            // this run.
            waitingForBlocks = null;
            bool result = true;
            // The inputs are combined with AND: one false input that can be read makes the result
            // false.
            for (int i = 0; i < Ports.Count; i++)
            {
                RuntimeDataPort<bool> dp = Ports[i] as RuntimeDataPort<bool>;
                // The output port is also a bool data port, so it is skipped to keep it out of its
                // own result.
                if(dp == null || dp == _OutPort) continue;

                List<RuntimeBlock> test;
                bool current;
                dp.GetValue(dp, out current, out test);
                // An input that is still waiting for upstream blocks adds those blocks and gives
                // no value.
                if (test != null)
                {
                    if (waitingForBlocks == null)
                    {
                        waitingForBlocks = new List<RuntimeBlock>();
                    }
                    waitingForBlocks.AddRange(test);
                }
                else
                {
                    result &= current;
                }
            }

            // Only when no port gave false are the bool properties checked, except Inverted and
            // Enabled. The first false one decides the result.
            if (result)
            {
                for (int i = 0; i < Properties.Count; i++)
                {
                    BoolBlockProperty prop = Properties[i] as BoolBlockProperty;
                    if(prop == null || prop.Descriptor == AndDescriptors.Inverted || prop.Descriptor == AndDescriptors.Enabled) continue;

                    result = prop.Value;
                    if (!result)
                    {
                        break;
                    }
                }
            }

            // The output is written only when every input could be read. Inversion applies after
            // the ports and properties are combined.
            if (waitingForBlocks == null)
            {
                if (_Inverted)
                {
                    result = !result;
                }
                _OutPort.SetValueFromOwner(this, result);
            }

            // Returns true even while waiting; the caller gets the pending blocks through
            // waitingForBlocks.
            return true;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            // Changing inversion stores the flag and schedules a run. Any other
            // property change schedules one.
            if (AndDescriptors.Inverted == property.Descriptor)
            {
                _Inverted = (bool)property.Value;
                Owner.ScheduleBlock(this);
                return;
            }

            Owner.ScheduleBlock(this);
        }
    }
}
