/*
 * Binds a workflow block to an LSB control in both directions. There are five inputs, three
 * strings (bfp, E, I) and two booleans (F, K), and each can come from a block property or a
 * connected data port. They are pushed into the control when properties are created or changed,
 * when ports connect, when the block runs and when the control is replaced. Two boolean outputs,
 * bft and bfs, mirror F and K, can be refreshed from the control's visibility and pressed state,
 * and bft also follows the control's ApRect.PropertyVisible changes. Event subscriptions are made
 * in the constructor or when J receives a new control, and removed on destroy or replacement.
 */
using Torverex.Contracts.DataContainers;
using Torverex.Contracts.Internal.Common;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;
using Torverex.Content.ActionPad.Properties;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Scripting.Compatibility;

namespace A {
    internal sealed partial class HQB : HUB<LSB> {
        /// <summary>
        /// Set to true only for the duration of the lSB.QA(bool) call in RunInternal's K branch,
        /// and false otherwise.
        /// </summary>
        private bool H;

        /// <summary>
        /// Subscribes to the control already available at construction; a control handed over later
        /// through J is attached there instead.
        /// </summary>
        public HQB(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyDesignBlockInitialized, RuntimeContent runtimeContent, Guid blockId, object designBlock, WorkflowScheduleModes scheduleMode, Guid targetId, string friendlyIdentifier) : base(runtimeWorkflowModel, notifyDesignBlockInitialized, ETB.H, runtimeContent, blockId, designBlock, scheduleMode, targetId, friendlyIdentifier) {
            LSB lSB = base.EA;
            if (lSB != null) {
                this.AttachControl(lSB);
            }
        }

        /// <summary>
        /// Unsubscribes from the current control before the base teardown runs.
        /// </summary>
        protected override void OnDestroy() {
            LSB lSB = base.EA;
            if (lSB != null) {
                this.DetachControl(lSB);
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Seeds the outputs when an input property first appears: F's value is copied to bft and
        /// K's value to bfs. Matching uses the descriptor Identifier rather than the reference, and
        /// both casts assume bool properties.
        /// </summary>
        protected override void OnPropertyCreated(RuntimeBlockProperty property) {
            base.OnPropertyCreated(property);
            if (property.Descriptor.Identifier == ETB.F.PropertyDescriptor.Identifier) {
                bool value = ((RuntimeBlockProperty<bool>)property).Value;
                RuntimeDataPort value1 = this.GetPort<bool, bool>(ETB.bft);
                if (value1 != null) {
                    value1.SetValueFromOwner(this, value);
                    return;
                }
            } else if (property.Descriptor.Identifier == ETB.K.PropertyDescriptor.Identifier) {
                bool flag = ((RuntimeBlockProperty<bool>)property).Value;
                RuntimeDataPort runtimeDataPort = this.GetPort<bool, bool>(ETB.bfs);
                if (runtimeDataPort != null) {
                    runtimeDataPort.SetValueFromOwner(this, flag);
                }
            }
        }

        /// <summary>
        /// Does the same seeding on port creation: a new F or K data port's CurrentValue is copied
        /// to bft or bfs. Here the match is by descriptor reference, and a port that is not a
        /// RuntimeDataPort is ignored.
        /// </summary>
        protected override void OnPortCreated(RuntimePort port) {
            base.OnPortCreated(port);
            if (port.PortDescriptor == ETB.F.PortDescriptor) {
                if (port is RuntimeDataPort runtimeDataPort) {
                    RuntimeDataPort dataPortDescriptor = this.GetPort<bool, bool>(ETB.bft);
                    if (dataPortDescriptor != null) {
                        dataPortDescriptor.SetValueFromOwner(this, runtimeDataPort.CurrentValue);
                        return;
                    }
                }
            } else if (port.PortDescriptor == ETB.K.PortDescriptor && port is RuntimeDataPort runtimeDataPort1) {
                RuntimeDataPort value = this.GetPort<bool, bool>(ETB.bfs);
                if (value != null) {
                    value.SetValueFromOwner(this, runtimeDataPort1.CurrentValue);
                }
            }
        }

        /// <summary>
        /// After initialization, bft takes the control's ApRect.PropertyVisible value when both the
        /// control and that property exist; otherwise it republishes its own CurrentValue. bfs,
        /// when present, republishes its CurrentValue through SetValueFromOwner.
        /// </summary>
        protected override void OnInitialized() {
            base.OnInitialized();
            RuntimeDataPort port = this.GetPort<bool, bool>(ETB.bft);
            RuntimeProperty item = base.EA?.GetProperty(ApRect.PropertyVisible);
            if (port != null) {
                port.SetValueFromOwner(this, (item != null ? item.Value : port.CurrentValue));
            }
            port = this.GetPort<bool, bool>(ETB.bfs);
            if (port != null) {
                port.SetValueFromOwner(this, port.CurrentValue);
            }
        }

        /// <summary>
        /// Returns false when there is no control or a GetValue call fails, and true otherwise. For
        /// the five inputs, the value is read from the initiating port and applied only if GetValue
        /// succeeded and left waitingForBlocks null. If other blocks must run first, nothing is
        /// applied and their list goes back to the caller. When bfs or bft is the initiator, it is
        /// refreshed from the control only while rescheduling.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule) {
            waitingForBlocks = null;
            bool flag = false;
            LSB lSB = base.EA;
            if (lSB != null) {
                flag = true;
                if (initiator != null && initiatorDescriptor != null) {
                    if (initiatorDescriptor == ETB.bfp.PortDescriptor) {
                        RuntimeDataPort<string> port = (RuntimeDataPort<string>)this.GetPort(ETB.bfp.PortDescriptor);
                        flag = port.GetValue(port, out string str, out waitingForBlocks);
                        if (flag && waitingForBlocks == null) {
                            lSB.QA(str);
                        }
                    } else if (initiatorDescriptor == ETB.E.PortDescriptor) {
                        RuntimeDataPort<string> port1 = (RuntimeDataPort<string>)this.GetPort(ETB.E.PortDescriptor);
                        flag = port1.GetValue(port1, out string str1, out waitingForBlocks);
                        if (flag && waitingForBlocks == null) {
                            lSB.MA(str1);
                        }
                    } else if (initiatorDescriptor == ETB.I.PortDescriptor) {
                        RuntimeDataPort<string> port2 = (RuntimeDataPort<string>)this.GetPort(ETB.I.PortDescriptor);
                        flag = port2.GetValue(port2, out string str2, out waitingForBlocks);
                        if (flag && waitingForBlocks == null) {
                            lSB.DA(str2);
                        }
                    } else if (initiatorDescriptor == ETB.K.PortDescriptor) {
                        RuntimeDataPort<bool> runtimeDataPort = (RuntimeDataPort<bool>)this.GetPort(ETB.K.PortDescriptor);
                        flag = runtimeDataPort.GetValue(runtimeDataPort, out bool value, out waitingForBlocks);
                        if (flag && waitingForBlocks == null) {
                            this.H = true;
                            lSB.QA(value);
                            this.H = false;
                        }
                    } else if (initiatorDescriptor == ETB.bfs) {
                        if (this._isRescheduling) {
                            RuntimeDataPort dataPortDescriptor = this.GetPort<bool, bool>(ETB.bfs);
                            if (dataPortDescriptor != null) {
                                dataPortDescriptor.SetValueFromOwner(this, lSB.Data.IsPressed);
                            }
                        }
                    } else if (initiatorDescriptor == ETB.F.PortDescriptor) {
                        // After visibility is applied, a reschedule also copies the F port's
                        // CurrentValue to bft, whether or not GetValue succeeded.
                        RuntimeDataPort<bool> value1 = (RuntimeDataPort<bool>)this.GetPort(ETB.F.PortDescriptor);
                        flag = value1.GetValue(value1, out bool flag1, out waitingForBlocks);
                        if (flag && waitingForBlocks == null) {
                            lSB.MA(flag1);
                        }
                        if (this._isRescheduling) {
                            RuntimeDataPort runtimeDataPort1 = this.GetPort<bool, bool>(ETB.bft);
                            if (runtimeDataPort1 != null) {
                                runtimeDataPort1.SetValueFromOwner(this, value1.CurrentValue);
                            }
                        }
                    } else if (initiatorDescriptor == ETB.bft) {
                        if (this._isRescheduling) {
                            RuntimeDataPort dataPortDescriptor1 = this.GetPort<bool, bool>(ETB.bft);
                            if (dataPortDescriptor1 != null) {
                                // The control's Data is cast to ApRectData here; a Data of any
                                // other type throws InvalidCastException.
                                dataPortDescriptor1.SetValueFromOwner(this, ((ApRectData)lSB.Data).IsVisible);
                            }
                        }
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// The order matters: the old control is detached before base.J and the new one is attached
        /// after it, so a replaced control's events stop reaching this block. Then the CurrentValue
        /// of every source connected to each of the five inputs is applied to the new control,
        /// connection by connection. The outputs are not touched here.
        /// </summary>
        protected override void J(LSB oldObject, LSB newObject) {
            if (oldObject != null) {
                this.DetachControl(oldObject);
            }
            base.J(oldObject, newObject);
            if (newObject != null) {
                this.AttachControl(newObject);
                RuntimeDataPort<string> runtimeDataPort = (RuntimeDataPort<string>)this.GetPort(ETB.bfp.PortDescriptor);
                if (runtimeDataPort != null) {
                    for (int i = 0; i < runtimeDataPort.Connections.Count; i++) {
                        if (runtimeDataPort.Connections[i].OutPort is RuntimeDataPort<string> outPort) {
                            newObject.QA(outPort.CurrentValue);
                        }
                    }
                }
                RuntimeDataPort<string> port = (RuntimeDataPort<string>)this.GetPort(ETB.E.PortDescriptor);
                if (port != null) {
                    for (int j = 0; j < port.Connections.Count; j++) {
                        if (port.Connections[j].OutPort is RuntimeDataPort<string> runtimeDataPort1) {
                            newObject.MA(runtimeDataPort1.CurrentValue);
                        }
                    }
                }
                RuntimeDataPort<string> port1 = (RuntimeDataPort<string>)this.GetPort(ETB.I.PortDescriptor);
                if (port1 != null) {
                    for (int k = 0; k < port1.Connections.Count; k++) {
                        if (port1.Connections[k].OutPort is RuntimeDataPort<string> outPort1) {
                            newObject.DA(outPort1.CurrentValue);
                        }
                    }
                }
                RuntimeDataPort<bool> runtimeDataPort2 = (RuntimeDataPort<bool>)this.GetPort(ETB.F.PortDescriptor);
                if (runtimeDataPort2 != null) {
                    for (int l = 0; l < runtimeDataPort2.Connections.Count; l++) {
                        if (runtimeDataPort2.Connections[l].OutPort is RuntimeDataPort<bool> outPort2) {
                            newObject.MA(outPort2.CurrentValue);
                        }
                    }
                }
                RuntimeDataPort<bool> port2 = (RuntimeDataPort<bool>)this.GetPort(ETB.K.PortDescriptor);
                if (port2 != null) {
                    for (int m = 0; m < port2.Connections.Count; m++) {
                        if (port2.Connections[m].OutPort is RuntimeDataPort<bool> runtimeDataPort3) {
                            newObject.QA(runtimeDataPort3.CurrentValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A new connection on one of the five inputs applies that input's value at once. The value
        /// comes from the Get…InputValue helpers, which prefer the block property over the port's
        /// CurrentValue.
        /// </summary>
        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection) {
            base.OnPortConnected(connection);
            LSB lSB = base.EA;
            if (lSB != null) {
                if (connection.InPort.PortDescriptor == ETB.bfp.PortDescriptor) {
                    lSB.QA(this.GetStringInputValue(ETB.bfp));
                } else if (connection.InPort.PortDescriptor == ETB.E.PortDescriptor) {
                    lSB.MA(this.GetStringInputValue(ETB.E));
                } else if (connection.InPort.PortDescriptor == ETB.I.PortDescriptor) {
                    lSB.DA(this.GetStringInputValue(ETB.I));
                } else if (connection.InPort.PortDescriptor == ETB.F.PortDescriptor) {
                    lSB.MA(this.GetVisibleInputValue());
                } else if (connection.InPort.PortDescriptor == ETB.K.PortDescriptor) {
                    lSB.QA(this.GetPressedInputValue());
                }
            }
        }

        /// <summary>
        /// Pushes property edits straight into the control, matching by descriptor Identifier and
        /// skipping a property whose generic type is unexpected. This method does not copy F or K
        /// changes to bft or bfs.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property) {
            base.OnPropertyChanged(property);
            LSB lSB = base.EA;
            if (lSB != null) {
                if (property.Descriptor.Identifier == ETB.F.PropertyDescriptor.Identifier) {
                    if (property is RuntimeBlockProperty<bool> runtimeBlockProperty) {
                        lSB.MA(runtimeBlockProperty.Value);
                    }
                } else if (property.Descriptor.Identifier == ETB.K.PropertyDescriptor.Identifier) {
                    if (property is RuntimeBlockProperty<bool> vlr) {
                        lSB.QA(vlr.Value);
                    }
                } else if (property.Descriptor.Identifier == ETB.bfp.PropertyDescriptor.Identifier) {
                    if (property is RuntimeBlockProperty<string> vlr1) {
                        lSB.QA(vlr1.Value);
                    }
                } else
                    if (property.Descriptor.Identifier == ETB.E.PropertyDescriptor.Identifier) {
                    if (property is RuntimeBlockProperty<string> vlr2) {
                        lSB.MA(vlr2.Value);
                    }
                } else if (property.Descriptor.Identifier == ETB.I.PropertyDescriptor.Identifier) {
                    if (property is RuntimeBlockProperty<string> runtimeBlockProperty1) {
                        lSB.DA(runtimeBlockProperty1.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Only the three string inputs react here, each with its own no-argument call on the
        /// control. This method does nothing further for F or K.
        /// </summary>
        protected override void OnPortDisconnected(RuntimePort ownPort, RuntimePort targetPort) {
            base.OnPortDisconnected(ownPort, targetPort);
            LSB lSB = base.EA;
            if (lSB != null) {
                if (ownPort.PortDescriptor == ETB.bfp.PortDescriptor) {
                    lSB.ZA();
                } else if (ownPort.PortDescriptor == ETB.E.PortDescriptor) {
                    lSB.LA();
                } else if (ownPort.PortDescriptor == ETB.I.PortDescriptor) {
                    lSB.RA();
                }
            }
        }

        /// <summary>
        /// Hooks this block's EA and BA handlers to the control's QA and MA events, and
        /// OnControlPropertyChanged to base.EA.PropertyChanged. base.EA must be non-null at this
        /// point.
        /// </summary>
        private void AttachControl(LSB lSB) {
            lSB.QA += new EventHandler(this.EA);
            lSB.MA += new EventHandler(this.BA);
            base.EA.PropertyChanged += new EventHandler<ValueEventArgs<RuntimeProperty>>(this.OnControlPropertyChanged);
        }

        /// <summary>
        /// Removing with freshly built delegates works because delegates compare equal by target
        /// and method, so each -= cancels the matching += from AttachControl.
        /// </summary>
        private void DetachControl(LSB lSB) {
            lSB.QA -= new EventHandler(this.EA);
            lSB.MA -= new EventHandler(this.BA);
            if (base.EA != null) {
                base.EA.PropertyChanged -= new EventHandler<ValueEventArgs<RuntimeProperty>>(this.OnControlPropertyChanged);
            }
        }

        /// <summary>
        /// Ignores changes when no control is present, changes on other objects and changes to
        /// other properties. Only the current control's ApRect.PropertyVisible value is copied to
        /// bft.
        /// </summary>
        private void OnControlPropertyChanged(object sender, ValueEventArgs<RuntimeProperty> eventArgs) {
            LSB lSB = base.EA;
            if (lSB != null && lSB == eventArgs.Value.OwnerObject && eventArgs.Value.Description == ApRect.PropertyVisible) {
                RuntimeDataPort port = this.GetPort<bool, bool>(ETB.bft);
                if (port != null) {
                    RuntimeProperty runtimeProperty = eventArgs.Value;
                    port.SetValueFromOwner(this, runtimeProperty.Value);
                }
            }
        }

        /// <summary>
        /// Prefers the block property for the given input, then the port's CurrentValue. Returns an
        /// empty string when neither exists with the string type.
        /// </summary>
        private string GetStringInputValue(InterchangeableInputDescriptor interchangeableInputDescriptor) {
            string item1 = "";
            RuntimeBlockProperty<string> item = base.BA(interchangeableInputDescriptor.PropertyDescriptor) as RuntimeBlockProperty<string>;
            if (item != null) {
                item1 = item.Value;
            } else {
                RuntimeDataPort<string> port = this.GetPort(interchangeableInputDescriptor.PortDescriptor) as RuntimeDataPort<string>;
                if (port != null) {
                    item1 = port.CurrentValue;
                }
            }
            return item1;
        }

        /// <summary>
        /// Uses the same lookup for F, but defaults to true when neither a bool property nor a bool
        /// port exists.
        /// </summary>
        private bool GetVisibleInputValue() {
            bool currentValue = true;
            RuntimeBlockProperty<bool> runtimeBlockProperty = base.BA(ETB.F.PropertyDescriptor) as RuntimeBlockProperty<bool>;
            if (runtimeBlockProperty != null) {
                currentValue = runtimeBlockProperty.Value;
            } else {
                RuntimeDataPort<bool> port = this.GetPort(ETB.F.PortDescriptor) as RuntimeDataPort<bool>;
                if (port != null) {
                    currentValue = port.CurrentValue;
                }
            }
            return currentValue;
        }

        /// <summary>
        /// Uses the same lookup for K, also defaulting to true when neither source exists.
        /// </summary>
        private bool GetPressedInputValue() {
            bool currentValue = true;
            RuntimeBlockProperty<bool> runtimeBlockProperty = base.BA(ETB.K.PropertyDescriptor) as RuntimeBlockProperty<bool>;
            if (runtimeBlockProperty != null) {
                currentValue = runtimeBlockProperty.Value;
            } else {
                RuntimeDataPort<bool> port = this.GetPort(ETB.K.PortDescriptor) as RuntimeDataPort<bool>;
                if (port != null) {
                    currentValue = port.CurrentValue;
                }
            }
            return currentValue;
        }
    }
}
