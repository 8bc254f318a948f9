/*
 * Binds a progress-bar control on the action pad to a workflow block. The pressed state drives the
 * control's color. The fill level arrives on an input port and is mirrored to an output port as
 * either a double or a long. Inherited lifecycle hooks do the work: ports and properties are
 * created, connections and property changes push values to the control, and when the targeted
 * control changes the block moves its PropertyChanged subscription and re-syncs color and level.
 * After OnModelUpdateEnded sets _notifyInitialized, a later control change with an unconnected
 * level input resets the level to zero instead of reading it back from the control.
 */
using SympholightCore.Workflow.Engine;
using Torverex.Content.ActionPad;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Contracts.Internal.Common;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Globalization;

namespace SympholightCore.ActionPad.Blocks.Runtime {
    internal sealed partial class ApProgressbarRuntimeBlock : ContentRuntimeBlock<ApProgressbar> {
        private bool _contentPropertyChanged;
        /// <summary>
        /// Stays false until the first model update ends; OnContentUpdated then uses it to choose
        /// between resetting an unconnected level to zero (true) and reading it from the control
        /// (false).
        /// </summary>
        private bool _notifyInitialized;
        #region Constructor
        public ApProgressbarRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyInitialized, RuntimeContent runtimeContent, Guid blockModelId, object blockArguments, WorkflowScheduleModes workflowScheduleMode, Guid referenceId, string targetId) :
            base(runtimeWorkflowModel, notifyInitialized, ApProgressbarBlockDescriptor.Instance, runtimeContent, blockModelId, blockArguments, workflowScheduleMode, referenceId, targetId) {
            // OnDestroy removes this subscription, and OnContentUpdated moves it when the target
            // control changes.
            Content.PropertyChanged += Content_PropertyChanged;
        }
        #endregion
        #region RuntimeBlock
        protected override void OnDestroy() {
            // Content may be null at teardown, hence the guard before unsubscribing.
            if(Content != null) {
                Content.PropertyChanged -= Content_PropertyChanged;
            }

            base.OnDestroy();
        }
        protected override void OnPropertyCreated(RuntimeBlockProperty property) {
            base.OnPropertyCreated(property);

            // When the pressed-state property is created, its initial value is copied to the
            // IsPressed output port so downstream blocks see it before any change; if GetPort
            // returns null, the ?. skips the copy.
            if (property.Descriptor.Identifier == ApProgressbarBlockDescriptor.PropertyIsPressed.PropertyDescriptor.Identifier) {
                RuntimeBlockProperty<bool> isPressedProperty = (RuntimeBlockProperty<bool>)property;

                GetPort<bool, bool>(ApProgressbarBlockDescriptor.PortIsPressed)?.SetValueFromOwner(this, isPressedProperty.Value);
            }
        }
        protected override void OnPortCreated(RuntimePort port) {
            base.OnPortCreated(port);

            // Descriptors are compared by reference. A created pressed-state input forwards its
            // current value to the IsPressed output, and a created level input forwards its value
            // to the level output.
            if (port.PortDescriptor == ApProgressbarBlockDescriptor.PropertyIsPressed.PortDescriptor) {
                if (port is RuntimeDataPort dataPort) {

                    GetPort<bool, bool>(ApProgressbarBlockDescriptor.PortIsPressed)?.SetValueFromOwner(this, dataPort.CurrentValue);
                }
            }
            else if (port.PortDescriptor == ApProgressbarBlockDescriptor.PortFluLevel) {

                if (port is RuntimeDataPort dataPort) {

                    RuntimeDataPort fluLevelPort = GetPort(ApProgressbarBlockDescriptor.PortFluLevelOutput) as RuntimeDataPort;
                    if (fluLevelPort != null) {
                        // The input is normalized to double with invariant culture whatever its
                        // type, so the output can be written in the output port's own type; a null
                        // value converts to 0.
                        double fluLevel = Convert.ToDouble(dataPort.CurrentValue, CultureInfo.InvariantCulture);

                        if (fluLevelPort.DataType == RuntimeDoubleType.DataType) {
                            fluLevelPort.SetValueFromOwner(this, fluLevel);
                        }
                        else if (fluLevelPort.DataType == RuntimeLongType.DataType) {
                            // Convert.ToInt64 rounds to the nearest integer with ties to even, so
                            // 42.6 becomes 43 and 2.5 becomes 2; values outside the long range
                            // throw OverflowException. An output port of any other type is left
                            // unchanged.
                            long longValue = Convert.ToInt64(fluLevel);
                            fluLevelPort.SetValueFromOwner(this, longValue);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Connecting an input pushes its state to the control at once. A pressed-state connection
        /// recolors the control from IsPortBGIsPressedTrue, and a level connection sets the fill
        /// from the level input's current value.
        /// </summary>
        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection) {
            base.OnPortConnected(connection);
            ApProgressbar content = Content;
            if (content != null) {
                if (connection.InPort.PortDescriptor == ApProgressbarBlockDescriptor.PropertyIsPressed.PortDescriptor) {
                    content.SetColor(IsPortBGIsPressedTrue());
                }
                else if (connection.InPort.PortDescriptor == ApProgressbarBlockDescriptor.PortFluLevel) {
                    RuntimeDataPort dataPort = GetPort(ApProgressbarBlockDescriptor.PortFluLevel) as RuntimeDataPort;
                    if (dataPort != null) {
                        double fluLevel = Convert.ToDouble(dataPort.CurrentValue, CultureInfo.InvariantCulture);
                        content.SetFluLevel(fluLevel);
                    }
                }
            }
        }
        protected override void OnPropertyChanged(RuntimeBlockProperty property) {
            base.OnPropertyChanged(property);
            ApProgressbar content = Content;
            if (content != null) {
                // Only the pressed-state property is mirrored here, and the control's color
                // follows each change. A property of another generic type fails the as-cast and is
                // ignored.
                if (property.Descriptor.Identifier == ApProgressbarBlockDescriptor.PropertyIsPressed.PropertyDescriptor.Identifier) {
                    RuntimeBlockProperty<bool> isPressedProperty = property as RuntimeBlockProperty<bool>;
                    if (isPressedProperty != null) {
                        content.SetColor(isPressedProperty.Value);
                    }
                }
            }
        }

        protected override void OnContentUpdated(ApProgressbar content, ApProgressbar previousContent) {
            base.OnContentUpdated(content, previousContent);

            // The base passes the old control first and the new one second, so here "content" is
            // the control left and "previousContent" the one now targeted.
            if (content != null) {
                content.PropertyChanged -= Content_PropertyChanged;
            }
            if (previousContent != null) {
                // Removing the handler before adding it keeps a repeated update for the same
                // control from attaching it twice.
                previousContent.PropertyChanged -= Content_PropertyChanged;
                previousContent.PropertyChanged += Content_PropertyChanged;
            }

            if (previousContent != null) {

                // Pressed-state sync: each connected boolean source recolors the control in turn,
                // so with several connections the last one wins. With none, the IsPressed output
                // is seeded from the control data's IsVisible.
                RuntimeDataPort<bool> isPressedPort = (RuntimeDataPort<bool>)GetPort(ApProgressbarBlockDescriptor.PropertyIsPressed.PortDescriptor);
                if (isPressedPort != null) {
                    bool bIsPortConnected = true;
                    for (int i = 0; i < isPressedPort.Connections.Count; i++) {
                        RuntimeDataPort<bool> connectedPort = isPressedPort.Connections[i].OutPort as RuntimeDataPort<bool>;

                        if (connectedPort != null) {
                            previousContent.SetColor(connectedPort.CurrentValue);
                            bIsPortConnected = false;
                        }

                    }
                    if (bIsPortConnected == true) {
                        GetPort<bool, bool>(ApProgressbarBlockDescriptor.PortIsPressed)?.SetValueFromOwner(this, ((ApRectData)previousContent.Data).IsVisible);
                    }
                }

                // This runs after the port loop, so when the property exists its value overrides
                // any color set from connections.
                RuntimeBlockProperty<bool> propIsPressed = (RuntimeBlockProperty<bool>)GetProperty(ApProgressbarBlockDescriptor.PropertyIsPressed.PropertyDescriptor);
                if (propIsPressed != null) {
                    previousContent.SetColor(propIsPressed.Value);
                }

                RuntimeDataPort flulevelPort = (RuntimeDataPort)GetPort(ApProgressbarBlockDescriptor.PortFluLevel);
                if (flulevelPort != null) {
                    bool bIsPortConnected = true;
                    // Unlike the pressed-state loop, this stops at the first connected data port.
                    // A double or long source sets the control's fader value directly, with a long
                    // widened to double.
                    for (int i = 0; i < flulevelPort.Connections.Count; i++) {
                        RuntimeDataPort connectedPort = flulevelPort.Connections[i].OutPort as RuntimeDataPort;
                        if (connectedPort != null) {
                            if (connectedPort.DataType == RuntimeDoubleType.DataType) {
                                RuntimeDataPort<double> useDoubleDataType = (RuntimeDataPort<double>)connectedPort;
                                previousContent.SetPropertyValue<double, double>(ApSlider.PropertyFaderValue, useDoubleDataType.CurrentValue);
                            }
                            else if (connectedPort.DataType == RuntimeLongType.DataType) {
                                RuntimeDataPort<long> useLongDataType = (RuntimeDataPort<long>)connectedPort;
                                previousContent.SetPropertyValue<double, double>(ApSlider.PropertyFaderValue, useLongDataType.CurrentValue);
                            }
                            bIsPortConnected = false;
                            break;
                        }
                    }

                    // With no connected source, the level output is republished. It is zero, with
                    // the control also reset to zero, once the model update has ended; otherwise
                    // it is the value currently held by the control.
                    if (bIsPortConnected == true) {
                        RuntimeDataPort fluLevelPort = GetPort(ApProgressbarBlockDescriptor.PortFluLevelOutput) as RuntimeDataPort;
                        if (fluLevelPort != null) {
                            double fluLevel = 0d;
                            if (_notifyInitialized) {
                                previousContent.SetPropertyValue<double, double>(ApSlider.PropertyFaderValue, 0.0);
                            }
                            else {
                                fluLevel = previousContent.GetPropertyValue<double, double>(ApSlider.PropertyFaderValue);
                            }
                            if (fluLevelPort.DataType == RuntimeDoubleType.DataType) {
                                fluLevelPort.SetValueFromOwner(this, fluLevel);
                            }
                            else if (fluLevelPort.DataType == RuntimeLongType.DataType) {
                                long longValue = Convert.ToInt64(fluLevel);
                                fluLevelPort.SetValueFromOwner(this, longValue);
                            }
                        }
                    }

                    // The level property is looked up by the level input port's identifier, and
                    // its boxed value is unboxed by that port's data type, so the two types must
                    // match or the cast throws InvalidCastException.
                    RuntimeBlockProperty fluLevelProperty = GetProperty(ApProgressbarBlockDescriptor.PortFluLevel.Identifier);
                    if(fluLevelProperty != null) {
                        if (flulevelPort.DataType == RuntimeDoubleType.DataType) {
                            previousContent.SetFluLevel((double)fluLevelProperty.Value);
                        }
                        else if (flulevelPort.DataType == RuntimeLongType.DataType) {
                            previousContent.SetFluLevel( (long)fluLevelProperty.Value);
                        }
                    }
                }
            }
        }
        #endregion  
        #region OwnFunktion        
        protected override void OnInitialized() {
            base.OnInitialized();

            // Sets startup values before any input or control value arrives: IsPressed output
            // false, and the level output zero in whichever numeric type the port uses.
            GetPort<bool, bool>(ApProgressbarBlockDescriptor.PortIsPressed)?.SetValueFromOwner(this, false);

            RuntimeDataPort flulevelPort = (RuntimeDataPort)GetPort(ApProgressbarBlockDescriptor.PortFluLevelOutput.Identifier);
            if (flulevelPort != null) {
                if (flulevelPort.DataType == RuntimeDoubleType.DataType) {
                    ((RuntimeDataPort<double>)flulevelPort)?.SetValueFromOwner(this, 0.0);
                }
                else if (flulevelPort.DataType == RuntimeLongType.DataType) {
                    ((RuntimeDataPort<long>)flulevelPort)?.SetValueFromOwner(this, 0L);
                }
            }
        }
        protected override void OnModelUpdateEnded() {
            base.OnModelUpdateEnded();
            // From here on, a control change with an unconnected level input resets the level
            // instead of reading it back.
            _notifyInitialized = true;
        }
        /// <summary>
        /// Copies the control's fader value to the level output, converting as in OnPortCreated:
        /// 7.5 goes out as 7.5 on a double port or 8 on a long port. Nothing is written if the port
        /// or the control property is missing.
        /// </summary>
        internal override void UpdateOutputPorts() {
            RuntimeDataPort fluLevelPort = GetPort(ApProgressbarBlockDescriptor.PortFluLevelOutput) as RuntimeDataPort;
            RuntimeProperty propFluLevel = Content?.GetProperty<double, double>(ApSlider.PropertyFaderValue);
            if (fluLevelPort != null && propFluLevel != null) {
                double fluLevel = Convert.ToDouble(propFluLevel.Value, CultureInfo.InvariantCulture);
                if (fluLevelPort.DataType == RuntimeDoubleType.DataType) {
                    fluLevelPort.SetValueFromOwner(this, fluLevel);
                }
                else if (fluLevelPort.DataType == RuntimeLongType.DataType) {
                    long longValue = Convert.ToInt64(fluLevel);
                    fluLevelPort.SetValueFromOwner(this, longValue);
                }
            }
        }
        /// <summary>
        /// Resolves the pressed state from the property's value if it exists, otherwise from the
        /// pressed-state input port's current value, otherwise it returns true.
        /// </summary>
        private bool IsPortBGIsPressedTrue() {
            bool isPressed = true;

            RuntimeBlockProperty<bool> isPressedProperty = GetProperty(ApProgressbarBlockDescriptor.PropertyIsPressed.PropertyDescriptor) as RuntimeBlockProperty<bool>;
            if (isPressedProperty != null) {
                isPressed = isPressedProperty.Value;
            }
            else {
                RuntimeDataPort<bool> isPressedPort = (RuntimeDataPort<bool>)GetPort(ApProgressbarBlockDescriptor.PropertyIsPressed.PortDescriptor);

                if (isPressedPort != null) {
                    isPressed = isPressedPort.CurrentValue;
                }
            }
            return isPressed;
        }

        #endregion
    }

}
