using Torverex.Contracts.DataContainers;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using Torverex.Content.ActionPad.Properties;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls;
using Torverex.Scripting.Compatibility;

namespace A {
    internal sealed class EQB : HUB<NSB> {
        public EQB(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyDesignBlockInitialized, RuntimeContent runtimeContent, Guid blockId, object designBlock, string friendlyIdentifier, WorkflowScheduleModes scheduleMode, Guid targetId) : base(runtimeWorkflowModel, notifyDesignBlockInitialized, ITB.H, runtimeContent, blockId, designBlock, scheduleMode, targetId, friendlyIdentifier) {
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property) {
            base.OnPropertyCreated(property);
            NSB nSB = this.EA;
            if (nSB != null && property.Descriptor == ITB.bfx.PropertyDescriptor) {
                nSB.QA(((RuntimeBlockProperty<string>)property).Value);
            }
        }

        /// <summary>
        /// Trigger ports carry no value, so they act on every run; only the text input can put the
        /// block into waiting.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule) {
            waitingForBlocks = null;
            bool flag = false;
            NSB nSB = this.EA;
            if (nSB != null) {
                flag = true;
                if (initiator != null && initiatorDescriptor != null) {
                    if (initiatorDescriptor == ITB.bfx.PortDescriptor) {
                        RuntimeDataPort<string> port = (RuntimeDataPort<string>)this.GetPort(ITB.bfx.PortDescriptor);
                        flag = port.GetValue(port, out string str, out waitingForBlocks);
                        if (flag && waitingForBlocks == null) {
                            nSB.QA(str);
                        }
                    } else if (initiatorDescriptor == ITB.bfw) {
                        nSB.QA();
                    } else if (initiatorDescriptor == ITB.E) {
                        nSB.MA();
                    } else if (initiatorDescriptor == ITB.I) {
                        nSB.DA();
                    } else if (initiatorDescriptor == ITB.K) {
                        nSB.WA();
                    }
                }
            }
            return flag;
        }

        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection) {
            base.OnPortConnected(connection);
            NSB nSB = this.EA;
            if (nSB != null && connection.InPort.PortDescriptor == ITB.bfx.PortDescriptor) {
                nSB.QA(this.GetTextInputValue());
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property) {
            base.OnPropertyChanged(property);
            NSB nSB = this.EA;
            if (nSB != null && property.Descriptor == ITB.bfx.PropertyDescriptor && property is RuntimeBlockProperty<string> runtimeBlockProperty) {
                nSB.QA(runtimeBlockProperty.Value);
            }
        }

        /// <summary>
        /// Replays connected text values onto a newly bound control; the last connection wins.
        /// </summary>
        protected override void J(NSB oldObject, NSB newObject) {
            base.J(oldObject, newObject);
            if (newObject != null) {
                RuntimeDataPort<string> runtimeDataPort = (RuntimeDataPort<string>)this.GetPort(ITB.bfx.PortDescriptor);
                if (runtimeDataPort != null) {
                    for (int i = 0; i < runtimeDataPort.Connections.Count; i++) {
                        if (runtimeDataPort.Connections[i].OutPort is RuntimeDataPort<string> outPort) {
                            newObject.QA(outPort.CurrentValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Property value wins over the port; empty string when neither exists.
        /// </summary>
        private string GetTextInputValue() {
            string item = "";
            RuntimeBlockProperty<string> runtimeBlockProperty = this.BA(ITB.bfx.PropertyDescriptor) as RuntimeBlockProperty<string>;
            if (runtimeBlockProperty != null) {
                item = runtimeBlockProperty.Value;
            } else {
                RuntimeDataPort<string> port = (RuntimeDataPort<string>)this.GetPort(ITB.bfx.PortDescriptor);
                if (port != null) {
                    item = port.CurrentValue;
                }
            }
            return item;
        }
    }
}
