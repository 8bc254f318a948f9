/*
 * Drives an action pad set text label control from a workflow block. The Text property or the Text
 * input port sets the control's text, and the Clear, Delete, Submit and Cancel descriptors each
 * call the matching method on the control when they start a run. Text is applied when the property
 * is created or changed, when the Text port gets a connection, and when a new port value arrives
 * during a run. Each of these steps is skipped while there is no content object.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.ActionPad.Controls.ApSetTextLabelControl.ContentModel;
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Configuration;

namespace SympholightCore.ContentEditing.Workflow.Engine.Blocks.ActionPad.Controls.ApSetTextLabelControl
{
    /// <summary>
    /// Represents a workflow block that provides the configuration capabilities of an action pad set text label control.
    /// </summary>
    internal sealed class WbApSetTextLabelControlConfiguration : WfbContentObjectConfiguration<RApSetTextLabelControl>
    {
        public WbApSetTextLabelControlConfiguration(RuntimeWorkflowModel workflowModel, INotifyInitialized owner, RuntimeContent content, Guid blockId, object blockConfigurationDescriptor, string targetId, WorkflowScheduleModes scheduleMode, Guid guid) : base(workflowModel, owner, WApSetTextLabelControlConfiguration.Instance, content, blockId, blockConfigurationDescriptor, scheduleMode, guid, targetId)
        {
        }

        /// <summary>
        /// Writes the first Text property value to the control as soon as the property exists, so
        /// the control shows it before any run. The cast requires the property with the Text
        /// descriptor to be a string property.
        /// </summary>
        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            RApSetTextLabelControl contentObject = ContentObject;
            if (contentObject != null && property.Descriptor == WApSetTextLabelControlConfiguration.Text.PropertyDescriptor)
            {
                // when the "text" property has been created -> write value to the content object
                RuntimeBlockProperty<string> textProperty = (RuntimeBlockProperty<string>)property;
                contentObject.SetText(textProperty.Value);
            }
        }

        /// <summary>
        /// Returns false only when there is no content object or reading the Text port fails.
        /// Clear, Delete, Submit and Cancel need no port value and leave the result true. A run
        /// without an initiator or descriptor changes nothing and also returns true.
        /// </summary>
        protected override Boolean RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            bool hasSucceeded = false;

            RApSetTextLabelControl contentObject = ContentObject;
            if (contentObject != null)
            {
                hasSucceeded = true;
                if (initiator != null && initiatorDescriptor != null)
                {
                    if (initiatorDescriptor == WApSetTextLabelControlConfiguration.Text.PortDescriptor) // text has changed whilst running
                    {
                        RuntimeDataPort<string> textPort = (RuntimeDataPort<string>)GetPort(WApSetTextLabelControlConfiguration.Text.PortDescriptor);
                        // Reads the Text port's value. GetValue may report blocks that must run
                        // before the value can be used.
                        hasSucceeded = textPort.GetValue(textPort, out string text, out waitingForBlocks);
                        // Text is applied only after a successful read with nothing to wait for;
                        // otherwise the caller receives the list through waitingForBlocks.
                        if ((hasSucceeded) && (waitingForBlocks == null))
                        {
                            contentObject.SetText(text);
                        }
                    }
                    else if (initiatorDescriptor == WApSetTextLabelControlConfiguration.Clear)
                    {
                        contentObject.Clear();
                    }
                    else if (initiatorDescriptor == WApSetTextLabelControlConfiguration.Delete)
                    {
                        contentObject.Delete();
                    }
                    else if (initiatorDescriptor == WApSetTextLabelControlConfiguration.Submit)
                    {
                        contentObject.Submit();
                    }
                    else if (initiatorDescriptor == WApSetTextLabelControlConfiguration.Cancel)
                    {
                        contentObject.Cancel();
                    }
                }
            }
            return (hasSucceeded);
        }

        /// <summary>
        /// Connecting the Text input applies the current text at once. A null text leaves the
        /// control unchanged.
        /// </summary>
        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);

            RApSetTextLabelControl contentObject = ContentObject;
            if (contentObject != null && connection.InPort.PortDescriptor == WApSetTextLabelControlConfiguration.Text.PortDescriptor)
            {
                string text = GetDynamicLabelText();
                if (text != null)
                {
                    contentObject.SetText(text);
                }
            }
        }
        
        /// <summary>
        /// A changed Text property goes straight to the control. A property of another type is
        /// skipped by the as-cast.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            RApSetTextLabelControl contentObject = ContentObject;
            if (contentObject != null && property.Descriptor == WApSetTextLabelControlConfiguration.Text.PropertyDescriptor)
            {
                RuntimeBlockProperty<string> stringProperty = property as RuntimeBlockProperty<string>;
                if(stringProperty != null)
                {
                    contentObject.SetText(stringProperty.Value);
                }
            }
        }

        /// <summary>
        /// Prefers the Text property returned by GetPropertyForPortUsage, then the Text port's
        /// current value, and otherwise returns an empty string.
        /// </summary>
        private string GetDynamicLabelText()
        {
            string text = "";
            RuntimeBlockProperty<string> prop = GetPropertyForPortUsage(WApSetTextLabelControlConfiguration.Text.PropertyDescriptor) as RuntimeBlockProperty<string>;
            if (prop != null)
            {
                text = prop.Value;
            }
            else
            {
                RuntimeDataPort<string> textPort = (RuntimeDataPort<string>)GetPort(WApSetTextLabelControlConfiguration.Text.PortDescriptor);
                if (textPort != null)
                {
                    text = textPort.CurrentValue;
                }
            }
            return (text);
        }
    }
}
