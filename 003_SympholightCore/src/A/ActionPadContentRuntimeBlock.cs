/*
 * Drives page navigation on an ApContentImpl from workflow inputs: a page-id string that can come
 * from a block property or a connected data port, plus first, previous, next and last page
 * triggers. Several lifecycle hooks apply the current page id through SelectPageByPageId: property
 * created or changed, port connected, content replaced and block run. Each of them does nothing
 * while Content is null. When Content is replaced, the page id is replayed into the new content
 * from every connected source port.
 */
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
        /// <summary>
        /// The string targetId comes before scheduleMode in this signature but is passed last to
        /// the base constructor, after scheduleInstance.
        /// </summary>
        public ActionPadContentRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyInitialized, RuntimeContent runtimeContent, Guid blockId, object designTimeBlockIdentifier, string targetId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) : base(runtimeWorkflowModel, notifyInitialized, ActionPadContentBlockDescriptors.Definition, runtimeContent, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, targetId) {
        }

        /// <summary>
        /// Applies the page-id property's value as soon as that property is created. The cast
        /// assumes it is a RuntimeBlockProperty&lt;string&gt; and throws InvalidCastException
        /// otherwise.
        /// </summary>
        protected override void OnPropertyCreated(RuntimeBlockProperty property) {
            base.OnPropertyCreated(property);
            ApContentImpl content = this.Content;
            if (content != null && property.Descriptor == ActionPadContentBlockDescriptors.PageIdInput.PropertyDescriptor) {
                content.SelectPageByPageId(((RuntimeBlockProperty<string>)property).Value);
            }
        }

        /// <summary>
        /// Returns false only when Content is null or the page-id port's GetValue reports failure;
        /// navigation triggers and runs with no initiator return true. If GetValue fills
        /// waitingForBlocks, no page is selected yet and the caller receives the list of blocks
        /// that must run first.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule) {
            waitingForBlocks = null;
            bool flag = false;
            ApContentImpl content = this.Content;
            if (content != null) {
                flag = true;
                if (initiator != null && initiatorDescriptor != null) {
                    if (initiatorDescriptor == ActionPadContentBlockDescriptors.PageIdInput.PortDescriptor) {
                        RuntimeDataPort<string> port = (RuntimeDataPort<string>)this.GetPort(ActionPadContentBlockDescriptors.PageIdInput.PortDescriptor);
                        flag = port.GetValue(port, out string str, out waitingForBlocks);
                        if (flag && waitingForBlocks == null) {
                            content.SelectPageByPageId(str);
                        }
                    } else if (initiatorDescriptor == ActionPadContentBlockDescriptors.FirstPageInput) {
                        content.GotoFirstPage();
                    } else if (initiatorDescriptor == ActionPadContentBlockDescriptors.PreviousPageInput) {
                        content.GotoPreviousPage();
                    } else if (initiatorDescriptor == ActionPadContentBlockDescriptors.NextPageInput) {
                        content.GotoNextPage();
                    } else if (initiatorDescriptor == ActionPadContentBlockDescriptors.LastPageInput) {
                        content.GotoLastPage();
                    }
                }
            }
            return flag;
        }

        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection) {
            base.OnPortConnected(connection);
            ApContentImpl content = this.Content;
            // Only connections that land on the page-id input matter. The value comes from
            // GetTextInputValue, which prefers the property over the port.
            if (content != null && connection.InPort.PortDescriptor == ActionPadContentBlockDescriptors.PageIdInput.PortDescriptor) {
                content.SelectPageByPageId(this.GetTextInputValue());
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property) {
            base.OnPropertyChanged(property);
            ApContentImpl content = this.Content;
            if (content != null && property.Descriptor == ActionPadContentBlockDescriptors.PageIdInput.PropertyDescriptor && property is RuntimeBlockProperty<string> runtimeBlockProperty) {
                content.SelectPageByPageId(runtimeBlockProperty.Value);
            }
        }

        /// <summary>
        /// Base handling runs first. Then, for each connection on the page-id port whose source is
        /// a string data port, that source's CurrentValue is applied to newObject in connection
        /// order.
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
        /// Returns the page-id property's value if that property exists, otherwise the page-id
        /// port's CurrentValue, otherwise an empty string when neither exists.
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
