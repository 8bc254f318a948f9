using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls;
using Torverex.Scripting.Compatibility;
using SympholightCore.ActionPad;

namespace A {
    internal sealed class ActionPadContentRuntimeBlock : ContentRuntimeBlock<ApContentImpl> {
        public ActionPadContentRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyDesignBlockInitialized, RuntimeContent runtimeContent, Guid blockId, object designBlock, string friendlyIdentifier, WorkflowScheduleModes scheduleMode, Guid targetId) : base(runtimeWorkflowModel, notifyDesignBlockInitialized, ActionPadContentBlockDescriptors.Definition, runtimeContent, blockId, designBlock, scheduleMode, targetId, friendlyIdentifier) {
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property) {
            base.OnPropertyCreated(property);
            ApContentImpl nSB = this.Content;
            if (nSB != null && property.Descriptor == ActionPadContentBlockDescriptors.PageIdInput.PropertyDescriptor) {
                nSB.SelectPageByPageId(((RuntimeBlockProperty<string>)property).Value);
            }
        }

        /// <summary>
        /// Trigger ports carry no value, so they act on every run; only the text input can put the
        /// block into waiting.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule) {
            waitingForBlocks = null;
            bool flag = false;
            ApContentImpl nSB = this.Content;
            if (nSB != null) {
                flag = true;
                if (initiator != null && initiatorDescriptor != null) {
                    if (initiatorDescriptor == ActionPadContentBlockDescriptors.PageIdInput.PortDescriptor) {
                        RuntimeDataPort<string> port = (RuntimeDataPort<string>)this.GetPort(ActionPadContentBlockDescriptors.PageIdInput.PortDescriptor);
                        flag = port.GetValue(port, out string str, out waitingForBlocks);
                        if (flag && waitingForBlocks == null) {
                            nSB.SelectPageByPageId(str);
                        }
                    } else if (initiatorDescriptor == ActionPadContentBlockDescriptors.FirstPageInput) {
                        nSB.GotoFirstPage();
                    } else if (initiatorDescriptor == ActionPadContentBlockDescriptors.PreviousPageInput) {
                        nSB.GotoPreviousPage();
                    } else if (initiatorDescriptor == ActionPadContentBlockDescriptors.NextPageInput) {
                        nSB.GotoNextPage();
                    } else if (initiatorDescriptor == ActionPadContentBlockDescriptors.LastPageInput) {
                        nSB.GotoLastPage();
                    }
                }
            }
            return flag;
        }

        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection) {
            base.OnPortConnected(connection);
            ApContentImpl nSB = this.Content;
            if (nSB != null && connection.InPort.PortDescriptor == ActionPadContentBlockDescriptors.PageIdInput.PortDescriptor) {
                nSB.SelectPageByPageId(this.GetTextInputValue());
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property) {
            base.OnPropertyChanged(property);
            ApContentImpl nSB = this.Content;
            if (nSB != null && property.Descriptor == ActionPadContentBlockDescriptors.PageIdInput.PropertyDescriptor && property is RuntimeBlockProperty<string> runtimeBlockProperty) {
                nSB.SelectPageByPageId(runtimeBlockProperty.Value);
            }
        }

        /// <summary>
        /// Replays connected text values onto a newly bound control; the last connection wins.
        /// </summary>
        protected override void OnContentUpdated(ApContentImpl oldObject, ApContentImpl newObject) {
            base.OnContentUpdated(oldObject, newObject);
            if (newObject != null) {
                RuntimeDataPort<string> runtimeDataPort = (RuntimeDataPort<string>)this.GetPort(ActionPadContentBlockDescriptors.PageIdInput.PortDescriptor);
                if (runtimeDataPort != null) {
                    for (int i = 0; i < runtimeDataPort.Connections.Count; i++) {
                        if (runtimeDataPort.Connections[i].OutPort is RuntimeDataPort<string> outPort) {
                            newObject.SelectPageByPageId(outPort.CurrentValue);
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
            RuntimeBlockProperty<string> runtimeBlockProperty = this.GetProperty(ActionPadContentBlockDescriptors.PageIdInput.PropertyDescriptor) as RuntimeBlockProperty<string>;
            if (runtimeBlockProperty != null) {
                item = runtimeBlockProperty.Value;
            } else {
                RuntimeDataPort<string> port = (RuntimeDataPort<string>)this.GetPort(ActionPadContentBlockDescriptors.PageIdInput.PortDescriptor);
                if (port != null) {
                    item = port.CurrentValue;
                }
            }
            return item;
        }
    }
}
