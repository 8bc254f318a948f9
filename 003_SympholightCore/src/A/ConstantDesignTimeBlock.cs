/*
 * Edits the constant block at design time. The block has one "Value" property whose data type
 * follows the block's input/output port pair, and a bool property (agn) that adds or removes one
 * optional property and four optional ports. The constructor builds a string-based value
 * descriptor and calls UpdateValueProperty, which converts that descriptor to the output port's
 * type and then creates or replaces the Value property. During loading, the persisted Value is not
 * loaded directly. It is parked in pendingPersistentValue and applied by UpdateValueProperty once
 * OnPortsLoaded runs, so it is parsed against the loaded port type. When the Value property's data
 * type changes, the old port pair is removed and a pair for the new type is added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using log4net;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace A
{
    internal sealed class ConstantDesignTimeBlock : TriggerPortDesignTimeBlock
    {
        public ConstantDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, double positionX, double positionY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(workflowModel, ConstantBlockDescriptors.Definition, positionX, positionY, tabView, blockId, scheduleMode, scheduleInstance, null)
        {
            // The block starts with the double input/output pair; the casts expect these ports to
            // exist on the definition.
            this.inputPort = (IDesignTimeDataPort)this.GetPort(ConstantBlockDescriptors.DoubleInput);
            this.outputPort = (IDesignTimeDataPort)this.GetPort(ConstantBlockDescriptors.DoubleOutput);
            // The value descriptor lists every data type from ConstantBlockDescriptors.DataTypes except string (its own type), so the user can
            // switch the constant's type among those only.
            StringBlockPropertyDescriptor blockPropertyDescriptor = new StringBlockPropertyDescriptor("Value", "$LocText.Strings.ConstantValue.Value.Name", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "$LocText.Strings.ConstantValue.Value.Description", "$LocText.Strings.ConstantValue.Value.Help", (from dataType in ConstantBlockDescriptors.DataTypes
                                                                                                                                                                                                                                                                                                                                                    where dataType != StringBlockDataType.Instance
                                                                                                                                                                                                                                                                                                                                                    select dataType).ToArray<IBlockDataType>());
            // Kept so UpdateValueProperty can convert this one descriptor to whatever type the
            // output port currently has.
            this.valuePropertyDescriptor = blockPropertyDescriptor;
            // Creates the Value property typed after the initial output port.
            this.UpdateValueProperty();
        }

        protected override bool OnOverridePropertyLoading(IPersistentWorkflowProperty source, IDesignTimeBlockProperty target, out bool success)
        {
            // The Value entry is not loaded here. It is stored for UpdateValueProperty to apply
            // after the ports, and so the value's type, are known, and success is reported for it.
            if (target.Descriptor.Identifier == "Value")
            {
                this.pendingPersistentValue = source;
                success = true;
                return true;
            }
            return base.OnOverridePropertyLoading(source, target, out success);
        }

        protected override void OnPortsLoaded(IList<IPersistentWorkflowPort> persistentPorts)
        {
            // Rebuilds the Value property against the current output port and uses up any parked
            // persistent value.
            this.UpdateValueProperty();
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            if (property.Descriptor == ConstantBlockDescriptors.agn)
            {
                // The cast expects the agn descriptor to describe a bool property.
                BoolDesignTimeBlockProperty boolProperty = (BoolDesignTimeBlockProperty)property;
                if (boolProperty.Value)
                {
                    // A true flag adds property ConstantBlockDescriptors.ago and four ports; a false flag removes the
                    // same set by identifier.
                    this.AddOptionalElements();
                }
                else
                {
                    this.RemoveOptionalElements();
                }
            }
            else if (property.Descriptor.Identifier == "Value")
            {
                // The display name is the value in quotes, e.g. a value of 5 shows as "5".
                base.TargetDisplayName = string.Format("\"{0}\"", property.Value);
            }
            // The base handler runs after the block-specific handling in every branch.
            base.OnPropertyChanged(property);
        }

        private void AddOptionalElements()
        {
            List<IDesignTimeBlockProperty> list = new List<IDesignTimeBlockProperty>();
            list.AddRange(base.CreateDesignTimeProperties(new BlockPropertyDescriptor[]
            {
                ConstantBlockDescriptors.ago
            }));
            base.AddProperties(list);
            List<IPortDescriptor> ports = new List<IPortDescriptor>
            {
                ConstantBlockDescriptors.agp,
                ConstantBlockDescriptors.agq,
                ConstantBlockDescriptors.agr,
                ConstantBlockDescriptors.ags
            };
            List<IDesignTimePort> list2 = base.CreateDesignTimePorts(ports);
            // The optional ports go just before port TriggerPortDescriptors.ExecuteReplacement when it exists, so they keep a fixed
            // place in the port order; otherwise they are appended.
            IDesignTimePort port = base.GetPort(TriggerPortDescriptors.ExecuteReplacement);
            int num = -1;
            if (port != null)
            {
                num = base.Ports.IndexOf(port);
            }
            if (num > -1)
            {
                base.InsertPorts(num, list2);
                return;
            }
            base.AddPorts(list2);
        }

        private void RemoveOptionalElements()
        {
            // Matching ports are collected first and removed afterwards, because Ports cannot
            // change while it is being enumerated.
            List<IDesignTimePort> list = new List<IDesignTimePort>();
            foreach (IDesignTimePort designTimePort in base.Ports)
            {
                if (designTimePort.Identifier == ConstantBlockDescriptors.agp.Identifier || designTimePort.Identifier == ConstantBlockDescriptors.agq.Identifier || designTimePort.Identifier == ConstantBlockDescriptors.agr.Identifier || designTimePort.Identifier == ConstantBlockDescriptors.ags.Identifier)
                {
                    list.Add(designTimePort);
                }
            }
            base.RemovePorts(list);
            // The optional property is removed the same way, collected by identifier and then
            // removed in one call.
            List<IDesignTimeBlockProperty> list2 = new List<IDesignTimeBlockProperty>();
            foreach (IDesignTimeBlockProperty designTimeBlockProperty in base.Properties)
            {
                if (designTimeBlockProperty.Identifier == ConstantBlockDescriptors.ago.Identifier)
                {
                    list2.Add(designTimeBlockProperty);
                }
            }
            base.RemoveProperties(list2);
        }

        protected override void OnPropertyDataTypeChanged(IDesignTimeBlockProperty property)
        {
            // The base handling runs first; the port swap below applies only to the Value
            // property.
            base.OnPropertyDataTypeChanged(property);
            if (property.Descriptor.Identifier == "Value")
            {
                // The old pair is removed before the new pair is created, so the block never holds
                // two input/output pairs at once.
                base.RemovePorts(new List<IDesignTimePort>
                {
                    this.inputPort,
                    this.outputPort
                });
                List<IDesignTimePort> list;
                // Each supported value type maps to its own port pair, e.g. Int64 gives
                // Int64Input/Int64Output. Double, Int64, bool, string and object are handled, and
                // any other type throws below.
                if (property.CurrentDataType == DoubleBlockProperty.Type)
                {
                    list = base.CreateDesignTimePorts(new List<IPortDescriptor>
                    {
                        ConstantBlockDescriptors.DoubleInput,
                        ConstantBlockDescriptors.DoubleOutput
                    });
                }
                else if (property.CurrentDataType == Int64BlockDataType.Instance)
                {
                    list = base.CreateDesignTimePorts(new List<IPortDescriptor>
                    {
                        ConstantBlockDescriptors.Int64Input,
                        ConstantBlockDescriptors.Int64Output
                    });
                }
                else if (property.CurrentDataType == BoolBlockDataType.Instance)
                {
                    list = base.CreateDesignTimePorts(new List<IPortDescriptor>
                    {
                        ConstantBlockDescriptors.BoolInput,
                        ConstantBlockDescriptors.BoolOutput
                    });
                }
                else if (property.CurrentDataType == StringBlockDataType.Instance)
                {
                    list = base.CreateDesignTimePorts(new List<IPortDescriptor>
                    {
                        ConstantBlockDescriptors.StringInput,
                        ConstantBlockDescriptors.StringOutput
                    });
                }
                else
                {
                    if (!(property.CurrentDataType == ObjectBlockDataType.Instance))
                    {
                        throw new InvalidOperationException(string.Format("Invalid data type encountered: {0}", property.CurrentDataType));
                    }
                    list = base.CreateDesignTimePorts(new List<IPortDescriptor>
                    {
                        ConstantBlockDescriptors.ObjectInput,
                        ConstantBlockDescriptors.ObjectOutput
                    });
                }
                if (list != null)
                {
                    // Index 0 is the input and index 1 the output, following the order of the
                    // descriptor list. The fields are updated so the next type change removes the
                    // right ports.
                    this.inputPort = (IDesignTimeDataPort)list[0];
                    this.outputPort = (IDesignTimeDataPort)list[1];
                    base.AddPorts(list);
                }
                // The display name is refreshed because the value may have been converted along
                // with its type.
                base.TargetDisplayName = string.Format("\"{0}\"", property.Value);
            }
        }

        /// <summary>
        /// Creates the Value property on the first call and replaces it afterwards, with a type
        /// matching the output port. The parked persisted value is applied if there is one;
        /// otherwise the old value is converted to the new type. The property's place in the list
        /// is kept, and TargetDisplayName is updated.
        /// </summary>
        private void UpdateValueProperty()
        {
            // An object output port takes the object descriptor; any other port type converts the
            // descriptor itself.
            BlockPropertyDescriptor blockPropertyDescriptor = (this.outputPort.CurrentDataType == ObjectBlockDataType.Instance) ? ObjectBlockDataType.Instance.CreateConvertedDescriptor(this.valuePropertyDescriptor) : ((BlockDataTypeBase)this.outputPort.CurrentDataType).CreateConvertedDescriptor(this.valuePropertyDescriptor);
            int num4;
            int num5;
            // num4 is the index of the Value property in Properties, or -1 when it does not exist
            // yet.
            IDesignTimeBlockProperty designTimeBlockProperty = this.FindPropertyByIdentifier("Value", out num4, out num5);
            // This happens on the call from the constructor, where the property is simply added
            // with no value to carry over.
            if (num4 == -1)
            {
                base.AddProperties(base.CreateDesignTimeProperties(new BlockPropertyDescriptor[]
                {
                    blockPropertyDescriptor
                }));
            }
            else
            {
                // A fresh property of the new type is built; the old value is copied into it
                // below, not moved.
                IDesignTimeBlockProperty designTimeBlockProperty4 = base.CreateDesignTimeProperties(new BlockPropertyDescriptor[]
                {
                    blockPropertyDescriptor
                })[0];

                // A parked persistent value takes precedence over the current in-memory value.
                if (this.pendingPersistentValue != null)
                {
                    // Non-empty values of type DoubleBlockProperty.Type have the current culture's currency decimal
                    // separator changed to the invariant one before parsing, e.g. "1,5" becomes
                    // "1.5" when the current culture uses a comma.
                    if (!string.IsNullOrEmpty(this.pendingPersistentValue.Value) && designTimeBlockProperty4.CurrentDataType == DoubleBlockProperty.Type)
                    {
                        this.pendingPersistentValue.Value = ((NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator == NumberFormatInfo.InvariantInfo.CurrencyDecimalSeparator) ? this.pendingPersistentValue.Value : this.pendingPersistentValue.Value.Replace(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator, NumberFormatInfo.InvariantInfo.CurrencyDecimalSeparator));
                    }
                    // If parsing fails, the new property falls back to its initial value and a
                    // warning names the raw text, the expected type and the block.
                    if (!designTimeBlockProperty4.LoadPersistentValue(this.pendingPersistentValue))
                    {
                        designTimeBlockProperty4.ResetToInitialValue();
                        string text = (base.DisplayName != null) ? (" '" + base.DisplayName + "'") : string.Empty;
                        this.log.Warn("Failed to parse persistent value. Found '" + this.pendingPersistentValue.Value + "', expected '" + designTimeBlockProperty4.CurrentDataType.Name + "'. Initial value will be used. Block:" + text);
                    }
                    // Cleared after one use, so later type changes convert the live value instead.
                    this.pendingPersistentValue = null;
                }
                else if (designTimeBlockProperty.Value != null)
                {
                    // Without a parked value, the existing value is converted into the new
                    // property's type.
                    object convertValue = designTimeBlockProperty.Value;
                    // Going from StringBlockDataType.Instance to DoubleBlockProperty.Type: text typed with the local decimal separator is
                    // normalised to the invariant one before conversion.
                    if (designTimeBlockProperty.CurrentDataType == StringBlockDataType.Instance && designTimeBlockProperty4.CurrentDataType == DoubleBlockProperty.Type && NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator != NumberFormatInfo.InvariantInfo.CurrencyDecimalSeparator)
                    {
                        convertValue = convertValue.ToString().Replace(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator, NumberFormatInfo.InvariantInfo.CurrencyDecimalSeparator);
                    }
                    try
                    {
                        // Going from DoubleBlockProperty.Type to StringBlockDataType.Instance converts with the current culture, so the
                        // resulting text shows the local decimal separator; every other pair uses
                        // the invariant culture.
                        if (designTimeBlockProperty4.CurrentDataType == StringBlockDataType.Instance && designTimeBlockProperty.CurrentDataType == DoubleBlockProperty.Type)
                        {
                            designTimeBlockProperty4.Value = Convert.ChangeType(convertValue, designTimeBlockProperty4.CurrentDataType.DesignTimeValueType, NumberFormatInfo.CurrentInfo);
                        }
                        else
                        {
                            designTimeBlockProperty4.Value = Convert.ChangeType(convertValue, designTimeBlockProperty4.CurrentDataType.DesignTimeValueType, NumberFormatInfo.InvariantInfo);
                        }
                    }
                    catch (Exception)
                    {
                        // During loading, conversion failures are not logged; in every case the
                        // new property keeps the value it was created with.
                        if (!base.IsLoading)
                        {
                            string text2 = (base.DisplayName != null) ? string.Format("{0} (ID: {1})", base.DisplayName, base.Id) : string.Empty;
                            this.log.Warn(string.Concat(new string[]
                            {
                                "Failed to convert persistent value controlling data type ",
                                designTimeBlockProperty.CurrentDataType.Name,
                                " to ",
                                designTimeBlockProperty4.CurrentDataType.Name,
                                ". Default value will be used. Block: ",
                                text2
                            }));
                        }
                    }
                }
                // The list is copied and the new property is put into the old slot, so the
                // property order stays the same.
                List<IDesignTimeBlockProperty> list = new List<IDesignTimeBlockProperty>(base.Properties);
                list[num4] = designTimeBlockProperty4;
                base.SetProperties(list);
            }
            // The property is looked up again because it was just replaced; e.g. a value of 3.5
            // shows as "3.5" in quotes.
            IDesignTimeBlockProperty designTimeBlockProperty5 = this.FindPropertyByIdentifier("Value", out num4, out num5);
            base.TargetDisplayName = string.Format("\"{0}\"", (designTimeBlockProperty5 != null) ? designTimeBlockProperty5.Value : null);
        }

        private readonly ILog log = LogManager.GetLogger(typeof(ConstantDesignTimeBlock));

        private readonly BlockPropertyDescriptor valuePropertyDescriptor;

        private IDesignTimeDataPort inputPort;

        private IDesignTimeDataPort outputPort;

        /// <summary>
        /// Set only while the Value property is being loaded, and reset to null by
        /// UpdateValueProperty after it is applied.
        /// </summary>
        private IPersistentWorkflowProperty pendingPersistentValue;
    }
}
