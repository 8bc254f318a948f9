/*
 * Defines the design-time side of two workflow block kinds: static definition classes build each
 * block's port and property descriptors and put them together into a BlockType, small
 * TargetBasedDesignTimeBlock subclasses stand for placed blocks, and factories create those
 * blocks. Each factory also keeps the workflow model's list of target instances in step with the
 * lines reported by an ExternalDaliManager. When a line is added, the factory registers a
 * TargetInstance whose id is the line's Guid as text and starts listening to the line's
 * PropertyChanged. A matching property change renames that instance, and removal detaches the
 * listener and removes the instance by the same id. Dispose detaches the factory from the
 * manager's events.
 */
#pragma warning disable 1591

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    /// <summary>
    /// Holds the descriptors of the ballast configuration block: three double inputs, four integer
    /// inputs, ten event inputs and four interchangeable inputs. They are all put together into
    /// BlockDefinition once, when the type is first used.
    /// </summary>
    static class DaliBallastConfigurationBlockDefinition
    {
        /// <summary>
        /// C# runs all static field initializers in their textual order before this body, so every
        /// descriptor field below already exists when its attributes are added and when the
        /// BlockType is built.
        /// </summary>
        static DaliBallastConfigurationBlockDefinition()
        {
            // Only the plain double and integer data ports and the ports of the interchangeable
            // inputs get the unqueued-values attribute; the event inputs in the port array do not.
            DoubleInput1.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            DoubleInput2.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            DoubleInput3.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            IntegerInput1.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            IntegerInput2.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            IntegerInput3.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            IntegerInput4.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            // An interchangeable input carries both a port and a property descriptor; the
            // attribute goes on the port half only.
            ColorControlModeInput.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            DimmingCurveTypeInput.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            AddressTypeInput.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            AddressInput.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

            // The port array lists the data ports before the event ports; the interchangeable
            // inputs go in their own array, and no plain block properties are declared (empty
            // array).
            BlockDefinition = new BlockType(OPS.K(131298), OPS.K(131329), false, new PortDescriptor[]
            {
                DoubleInput1,
                DoubleInput2,
                DoubleInput3,
                IntegerInput1,
                IntegerInput2,
                IntegerInput3,
                IntegerInput4,
                EventInput1,
                EventInput2,
                EventInput3,
                EventInput4,
                EventInput5,
                EventInput6,
                EventInput7,
                EventInput8,
                EventInput9,
                EventInput10
            }, new BlockPropertyDescriptor[0], new InterchangeableInputDescriptor[]
            {
                ColorControlModeInput,
                DimmingCurveTypeInput,
                AddressTypeInput,
                AddressInput
            });
        }

        /// <summary>
        /// These id fields must stay above the descriptor fields that read them: static
        /// initializers run top to bottom, so a descriptor declared earlier than its id would be
        /// built with a null id.
        /// </summary>
        internal static readonly string ColorControlModeId = OPS.K(129911);

        internal static readonly string AddressTypeId = OPS.K(129948);

        internal static readonly string AddressId = OPS.K(129975);

        internal static readonly string DimmingCurveTypeId = OPS.K(129994);

        internal static readonly string DoubleInput1Id = OPS.K(130037);

        internal static readonly string DoubleInput2Id = OPS.K(127377);

        internal static readonly string DoubleInput3Id = OPS.K(127629);

        internal static readonly string IntegerInput1Id = OPS.K(127768);

        internal static readonly string IntegerInput2Id = OPS.K(130058);

        internal static readonly string IntegerInput3Id = OPS.K(130085);

        internal static readonly string IntegerInput4Id = OPS.K(130106);

        internal static readonly string EventInput1Id = OPS.K(130127);

        internal static readonly string EventInput2Id = OPS.K(130138);

        internal static readonly string EventInput3Id = OPS.K(130147);

        internal static readonly string EventInput4Id = OPS.K(130160);

        internal static readonly string EventInput5Id = OPS.K(130177);

        internal static readonly string EventInput6Id = OPS.K(130198);

        internal static readonly string EventInput7Id = OPS.K(130231);

        internal static readonly string EventInput8Id = OPS.K(130258);

        internal static readonly string EventInput10Id = OPS.K(130305);

        internal static readonly string EventInput9Id = OPS.K(130338);

        /// <summary>
        /// Assigned only at the end of the static constructor, after every descriptor it references
        /// has been initialized and given its attributes.
        /// </summary>
        internal static readonly IBlockType BlockDefinition;

        /// <summary>
        /// The port half and the property half share one id and one label key, so both present a
        /// single input; the property's default value is the enum member with value 0.
        /// </summary>
        internal static readonly InterchangeableInputDescriptor ColorControlModeInput = new InterchangeableInputDescriptor(new Int64PortDescriptor(ColorControlModeId, OPS.K(130371), PortDirection.In, AllowedPortModes.Passive), new EnumBlockPropertyDescriptor<Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model.DaliBallastColorControlMode>(ColorControlModeId, OPS.K(130371), (Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model.DaliBallastColorControlMode)(0), WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(130408), null), InterchangeableInputType.Property);

        internal static readonly InterchangeableInputDescriptor DimmingCurveTypeInput = new InterchangeableInputDescriptor(new Int64PortDescriptor(DimmingCurveTypeId, OPS.K(130628), PortDirection.In, AllowedPortModes.Passive), new EnumBlockPropertyDescriptor<Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model.DaliBallastDimmingCurveType>(DimmingCurveTypeId, OPS.K(130628), (Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model.DaliBallastDimmingCurveType)(0), WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(130655), null), InterchangeableInputType.Property);

        /// <summary>
        /// The property half defaults to DaliBallastAddressType.Broadcast rather than to the zero
        /// value used by the other two enum inputs.
        /// </summary>
        internal static readonly InterchangeableInputDescriptor AddressTypeInput = new InterchangeableInputDescriptor(new Int64PortDescriptor(AddressTypeId, OPS.K(130742), PortDirection.In, AllowedPortModes.Passive), new EnumBlockPropertyDescriptor<SympholightCore.Workflow.Blocks.Dali.Model.DaliBallastAddressType>(AddressTypeId, OPS.K(130742), SympholightCore.Workflow.Blocks.Dali.Model.DaliBallastAddressType.Broadcast, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(130767), null), InterchangeableInputType.Property);

        /// <summary>
        /// Unlike the three inputs above, which are created with InterchangeableInputType.Property,
        /// this one is created with InterchangeableInputType.Port; its property half is a plain
        /// Int64 defaulting to 0.
        /// </summary>
        internal static readonly InterchangeableInputDescriptor AddressInput = new InterchangeableInputDescriptor(new Int64PortDescriptor(AddressId, OPS.K(131085), PortDirection.In, AllowedPortModes.Passive), new Int64BlockPropertyDescriptor(AddressId, OPS.K(131085), 0L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(131100), null), InterchangeableInputType.Port);

        /// <summary>
        /// Data inputs are declared with PortDirection.In and AllowedPortModes.Passive, matching
        /// the port halves of the interchangeable inputs.
        /// </summary>
        internal static readonly DoublePortDescriptor DoubleInput1 = new DoublePortDescriptor(DoubleInput1Id, OPS.K(127283), PortDirection.In, AllowedPortModes.Passive);

        internal static readonly DoublePortDescriptor DoubleInput2 = new DoublePortDescriptor(DoubleInput2Id, OPS.K(127398), PortDirection.In, AllowedPortModes.Passive);

        internal static readonly DoublePortDescriptor DoubleInput3 = new DoublePortDescriptor(DoubleInput3Id, OPS.K(127664), PortDirection.In, AllowedPortModes.Passive);

        internal static readonly Int64PortDescriptor IntegerInput1 = new Int64PortDescriptor(IntegerInput1Id, OPS.K(17487), PortDirection.In, AllowedPortModes.Passive);

        internal static readonly Int64PortDescriptor IntegerInput2 = new Int64PortDescriptor(IntegerInput2Id, OPS.K(43429), PortDirection.In, AllowedPortModes.Passive);

        internal static readonly Int64PortDescriptor IntegerInput3 = new Int64PortDescriptor(IntegerInput3Id, OPS.K(127893), PortDirection.In, AllowedPortModes.Passive);

        internal static readonly Int64PortDescriptor IntegerInput4 = new Int64PortDescriptor(IntegerInput4Id, OPS.K(127929), PortDirection.In, AllowedPortModes.Passive);

        /// <summary>
        /// Event inputs take only an id and a label key; they have no direction or mode arguments
        /// and receive no attributes in the static constructor.
        /// </summary>
        internal static readonly EventInPortDescriptor EventInput1 = new EventInPortDescriptor(EventInput1Id, OPS.K(35197));

        internal static readonly EventInPortDescriptor EventInput2 = new EventInPortDescriptor(EventInput2Id, OPS.K(127948));

        internal static readonly EventInPortDescriptor EventInput3 = new EventInPortDescriptor(EventInput3Id, OPS.K(127953));

        internal static readonly EventInPortDescriptor EventInput4 = new EventInPortDescriptor(EventInput4Id, OPS.K(127975));

        internal static readonly EventInPortDescriptor EventInput5 = new EventInPortDescriptor(EventInput5Id, OPS.K(128007));

        internal static readonly EventInPortDescriptor EventInput6 = new EventInPortDescriptor(EventInput6Id, OPS.K(128055));

        internal static readonly EventInPortDescriptor EventInput7 = new EventInPortDescriptor(EventInput7Id, OPS.K(128113));

        internal static readonly EventInPortDescriptor EventInput8 = new EventInPortDescriptor(EventInput8Id, OPS.K(131187));

        internal static readonly EventInPortDescriptor EventInput9 = new EventInPortDescriptor(EventInput9Id, OPS.K(128325));

        internal static readonly EventInPortDescriptor EventInput10 = new EventInPortDescriptor(EventInput10Id, OPS.K(128263));
    }

    /// <summary>
    /// Stands for one placed ballast configuration block; it adds nothing to its base and passes a
    /// fixed 80.0 as the final base constructor argument.
    /// </summary>
    class DaliBallastConfigurationDesignTimeBlock : SympholightCore.Workflow.Model.TargetBasedDesignTimeBlock
    {
        internal DaliBallastConfigurationDesignTimeBlock(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel owner, SympholightCore.Workflow.Model.IBlockType type, string targetId, double posX, double posY, System.Guid tabView, System.Guid blockId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid scheduleInstance) : base(owner, type, targetId, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, 80.0)
        {
        }
    }

    /// <summary>
    /// Creates ballast configuration blocks and publishes one target instance per external line, so
    /// the model can offer a block target for each line the manager reports.
    /// </summary>
    class DaliBallastConfigurationDesignTimeBlockFactory : SympholightCore.Workflow.Model.DesignTimeBlockFactory, System.IDisposable
    {
        /// <summary>
        /// The base receives the shared BlockDefinition and the static HierarchyTemplate; static
        /// fields are initialized before the first instance is created, so both are set even though
        /// they are declared further down.
        /// </summary>
        internal DaliBallastConfigurationDesignTimeBlockFactory(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, SympholightCore.DaliSL.ExternalDaliManager externalDaliManager) : base(DaliBallastConfigurationBlockDefinition.BlockDefinition, HierarchyTemplate)
        {
            workflowModel = designTimeWorkflowModel;
            daliManager = externalDaliManager;
            // Subscribing here means any line added after construction is picked up; a null
            // manager throws a NullReferenceException at this point.
            daliManager.ExternalLineRemoved += new System.EventHandler<ExternalDaliLineEventArgs>(OnLineRemoved);
            daliManager.ExternalLineAdded += new System.EventHandler<ExternalDaliLineEventArgs>(OnLineAdded);
        }

        /// <summary>
        /// Template copied for every line in OnLineAdded, with only DisplayName replaced; the
        /// template itself is never changed.
        /// </summary>
        static readonly SympholightCore.Workflow.Model.HierarchyElement HierarchyTemplate = new SympholightCore.Workflow.Model.HierarchyElement(OPS.K(122427), OPS.K(131410), 90, 5, string.Empty, OPS.K(131435), true, true, false);

        readonly SympholightCore.Workflow.Model.IDesignTimeWorkflowModel workflowModel;

        readonly SympholightCore.DaliSL.ExternalDaliManager daliManager;

        /// <summary>
        /// Returning true marks the blocks from this factory as tied to a target instance, namely
        /// the per-line instances registered in OnLineAdded.
        /// </summary>
        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Uses the model passed in, not the workflowModel field, and always attaches the shared
        /// static BlockDefinition, so every block from this factory has the same ports.
        /// </summary>
        internal override SympholightCore.Workflow.Model.IDesignTimeBlock CreateBlockCore(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel model, string targetId, double x, double y, System.Guid tabView, System.Guid blockId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid scheduleInstance)
        {
            return new DaliBallastConfigurationDesignTimeBlock(model, DaliBallastConfigurationBlockDefinition.BlockDefinition, targetId, x, y, tabView, blockId, scheduleMode, scheduleInstance);
        }

        /// <summary>
        /// Builds one TargetInstance for the new line and registers it under ManufacturedType, the
        /// key that OnLinePropertyChanged and OnLineRemoved look up again later.
        /// </summary>
        void OnLineAdded(object sender, ExternalDaliLineEventArgs e)
        {
            // A copy of the template is made so each line gets its own hierarchy element carrying
            // that line's display name.
            SympholightCore.Workflow.Model.HierarchyElement emptyHierarchy = new SympholightCore.Workflow.Model.HierarchyElement(HierarchyTemplate)
            {
                DisplayName = e.ExternalLineEngine.DisplayName
            };
            SympholightCore.Workflow.Model.TargetInstance line;
            // The id is the Guid's default ToString form, such as 8-4-4-4-12 hexadecimal groups
            // with hyphens; OnLinePropertyChanged and OnLineRemoved build the id the same way, so
            // all three must keep the same formatting or matching fails.
            System.Guid functionBlockType = e.ExternalLineEngine.LineId;
            string id = functionBlockType.ToString();
            string displayName = e.ExternalLineEngine.DisplayName;
            string description = OPS.K(131364);

            SympholightCore.Workflow.Model.IBlockType manufacturedType = ManufacturedType;
            SympholightCore.Workflow.Model.HierarchyElement treeHierarchy = emptyHierarchy;
            // The variable is reused: once its text form has become the id, it is reset to
            // default(Guid), and that value is what the TargetInstance constructor receives as its
            // last argument.
            functionBlockType = default;
            line = new SympholightCore.Workflow.Model.TargetInstance(id, displayName, description, manufacturedType, treeHierarchy, functionBlockType);

            // The instance is added before the PropertyChanged handler is attached, so a rename
            // raised by the handler always finds an entry to update.
            workflowModel.AddTargetInstance(ManufacturedType, line);
            e.ExternalLineEngine.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnLinePropertyChanged);
        }

        /// <summary>
        /// Reacts to only one property name; on a match it finds the target instance whose id
        /// equals the sender line's Guid text and replaces its display name and hierarchy element.
        /// </summary>
        void OnLinePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == OPS.K(22986))
            {
                // A direct cast throws InvalidCastException for a sender of another type; a null
                // sender passes the cast and is turned away by the null check below.
                SympholightCore.DaliSL.ExternalDaliLine externalDaliLine = (SympholightCore.DaliSL.ExternalDaliLine)sender;
                System.Collections.Generic.List<SympholightCore.Workflow.Model.TargetInstance> list;
                // If no instances are registered yet under ManufacturedType, TryGetValue fails and
                // the change is ignored.
                if (externalDaliLine != null && workflowModel.AvailableTargetInstances.TryGetValue(ManufacturedType, out list))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        SympholightCore.Workflow.Model.TargetInstance targetInstance = list[i];
                        // Linear scan over the registered instances; only the first one whose id
                        // matches is updated.
                        if (externalDaliLine.LineId.ToString() == targetInstance.Id)
                        {
                            // A null display name is replaced by a fixed fallback string here;
                            // OnLineAdded applies no such fallback and passes a null name through
                            // as it is.
                            string displayName = externalDaliLine.DisplayName ?? OPS.K(131381);
                            // A new element copied from the current one is assigned, so the
                            // element the instance held before, and any reference to it elsewhere,
                            // stays unchanged.
                            SympholightCore.Workflow.Model.HierarchyElement treeHierarchy = new SympholightCore.Workflow.Model.HierarchyElement(targetInstance.TreeHierarchy) { DisplayName = displayName };
                            targetInstance.DisplayName = displayName;
                            targetInstance.TreeHierarchy = treeHierarchy;
                            // Returns after the first match, so a duplicate id further down the
                            // list would not be renamed.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undoes OnLineAdded for one line: detaches the rename handler and removes the target
        /// instance by the same Guid-text id.
        /// </summary>
        void OnLineRemoved(object sender, ExternalDaliLineEventArgs e)
        {
            // A freshly created delegate still unsubscribes the earlier one, because delegates
            // compare equal when their target object and method are the same.
            e.ExternalLineEngine.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnLinePropertyChanged);
            workflowModel.RemoveTargetInstance(ManufacturedType, e.ExternalLineEngine.LineId.ToString());
        }

        /// <summary>
        /// Detaches only from the manager's two events; handlers already attached to lines'
        /// PropertyChanged are removed only as each line goes through OnLineRemoved.
        /// </summary>
        public void Dispose()
        {
            daliManager.ExternalLineRemoved -= new System.EventHandler<ExternalDaliLineEventArgs>(OnLineRemoved);
            daliManager.ExternalLineAdded -= new System.EventHandler<ExternalDaliLineEventArgs>(OnLineAdded);
        }
    }

    /// <summary>
    /// Holds the descriptors of the generic line input block: nine output ports (eight data ports
    /// and one event port), two boolean options and three interchangeable inputs, put together into
    /// BlockDefinition.
    /// </summary>
    static class DaliLineInputGenericBlockDefinition
    {
        /// <summary>
        /// As in the ballast definition, the field initializers have already run, so the
        /// interchangeable inputs exist when their port halves get the unqueued attribute.
        /// </summary>
        static DaliLineInputGenericBlockDefinition()
        {
            AddressInput.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            SecondaryAddressInput.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            InstanceTypeFilterInput.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

            // This BlockType overload takes one more boolean (true) than the one used for the
            // ballast block, and it receives two real block properties instead of an empty array.
            BlockDefinition = new BlockType(OPS.K(133022), OPS.K(133063), false, true, new PortDescriptor[]
            {
                AddressOutput,
                SecondaryAddressOutput,
                InstanceTypeOutput,
                IntegerOutput1,
                DoubleOutput1,
                DoubleOutput2,
                DoubleOutput3,
                IntegerOutput2,
                EventOutput
            }, new BlockPropertyDescriptor[]
            {
                FirstOption,
                SecondOption
            }, new InterchangeableInputDescriptor[]
            {
                AddressInput,
                SecondaryAddressInput,
                InstanceTypeFilterInput
            });
        }

        /// <summary>
        /// Id fields are declared above the descriptors that use them, because static initializers
        /// run in textual order.
        /// </summary>
        internal static readonly string FirstOptionId = OPS.K(131669);

        internal static readonly string SecondOptionId = OPS.K(123398);

        /// <summary>
        /// Uses the same key as the ballast definition's AddressId, so the address input has the
        /// same id in both block kinds.
        /// </summary>
        internal static readonly string AddressId = OPS.K(129975);

        internal static readonly string SecondaryAddressId = OPS.K(131704);

        internal static readonly string InstanceTypeFilterId = OPS.K(131729);

        internal static readonly string IntegerOutput1Id = OPS.K(123482);

        internal static readonly string DoubleOutput1Id = OPS.K(123509);

        internal static readonly string DoubleOutput2Id = OPS.K(123526);

        internal static readonly string DoubleOutput3Id = OPS.K(123549);

        internal static readonly string AddressOutputId = OPS.K(131758);

        internal static readonly string SecondaryAddressOutputId = OPS.K(131779);

        internal static readonly string InstanceTypeOutputId = OPS.K(131806);

        internal static readonly string IntegerOutput2Id = OPS.K(123572);

        internal static readonly string EventOutputId = OPS.K(123599);

        internal static readonly IBlockType BlockDefinition;

        /// <summary>
        /// Both options are public, default to true and can be read at design time and at run time,
        /// as WorkflowPropertyAccess.DesignTimeRuntimeReadable states.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor FirstOption = new BoolBlockPropertyDescriptor(FirstOptionId, OPS.K(123632), true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(123665), null);

        public static readonly BoolBlockPropertyDescriptor SecondOption = new BoolBlockPropertyDescriptor(SecondOptionId, OPS.K(123756), true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(123793), null);

        /// <summary>
        /// Here the address input is string-typed in both halves, while AddressOutput below is
        /// Int64, so the value entered and the value produced are of different types.
        /// </summary>
        internal static readonly InterchangeableInputDescriptor AddressInput = new InterchangeableInputDescriptor(new StringPortDescriptor(AddressId, OPS.K(131085), PortDirection.In, AllowedPortModes.Passive), new StringBlockPropertyDescriptor(AddressId, OPS.K(131085), "", WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(131837), null), InterchangeableInputType.Property);

        /// <summary>
        /// The port half and the property half use different label keys, although they share one
        /// id.
        /// </summary>
        internal static readonly InterchangeableInputDescriptor SecondaryAddressInput = new InterchangeableInputDescriptor(new StringPortDescriptor(SecondaryAddressId, OPS.K(132177), PortDirection.In, AllowedPortModes.Passive), new StringBlockPropertyDescriptor(SecondaryAddressId, OPS.K(132208), "", WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(132231), null), InterchangeableInputType.Property);

        /// <summary>
        /// The filter's property half defaults to DaliInputInstanceTypeFilter.InputDevice.
        /// </summary>
        internal static readonly InterchangeableInputDescriptor InstanceTypeFilterInput = new InterchangeableInputDescriptor(new Int64PortDescriptor(InstanceTypeFilterId, OPS.K(132839), PortDirection.In, AllowedPortModes.Passive), new EnumBlockPropertyDescriptor<Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model.DaliInputInstanceTypeFilter>(InstanceTypeFilterId, OPS.K(132839), Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model.DaliInputInstanceTypeFilter.InputDevice, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(132866), null), InterchangeableInputType.Property);

        /// <summary>
        /// Outputs use PortDirection.Out with AllowedPortModes.Active, the reverse of the passive
        /// inputs in both definitions.
        /// </summary>
        internal static readonly Int64PortDescriptor IntegerOutput1 = new Int64PortDescriptor(IntegerOutput1Id, OPS.K(124048), PortDirection.Out, AllowedPortModes.Active);

        internal static readonly DoublePortDescriptor DoubleOutput1 = new DoublePortDescriptor(DoubleOutput1Id, OPS.K(23394), PortDirection.Out, AllowedPortModes.Active);

        internal static readonly DoublePortDescriptor DoubleOutput2 = new DoublePortDescriptor(DoubleOutput2Id, OPS.K(124071), PortDirection.Out, AllowedPortModes.Active);

        internal static readonly DoublePortDescriptor DoubleOutput3 = new DoublePortDescriptor(DoubleOutput3Id, OPS.K(124090), PortDirection.Out, AllowedPortModes.Active);

        internal static readonly Int64PortDescriptor AddressOutput = new Int64PortDescriptor(AddressOutputId, OPS.K(131085), PortDirection.Out, AllowedPortModes.Active);

        internal static readonly Int64PortDescriptor SecondaryAddressOutput = new Int64PortDescriptor(SecondaryAddressOutputId, OPS.K(132208), PortDirection.Out, AllowedPortModes.Active);

        internal static readonly Int64PortDescriptor InstanceTypeOutput = new Int64PortDescriptor(InstanceTypeOutputId, OPS.K(132839), PortDirection.Out, AllowedPortModes.Active);

        internal static readonly Int64PortDescriptor IntegerOutput2 = new Int64PortDescriptor(IntegerOutput2Id, OPS.K(124109), PortDirection.Out, AllowedPortModes.Active);

        internal static readonly EventOutPortDescriptor EventOutput = new EventOutPortDescriptor(EventOutputId, OPS.K(124130));
    }

    /// <summary>
    /// Stands for one placed generic line input block; like the ballast block, it only forwards to
    /// its base with a fixed 80.0.
    /// </summary>
    class DaliLineInputGenericDesignTimeBlock : SympholightCore.Workflow.Model.TargetBasedDesignTimeBlock
    {
        internal DaliLineInputGenericDesignTimeBlock(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel owner, SympholightCore.Workflow.Model.IBlockType type, string targetId, double posX, double posY, System.Guid tabView, System.Guid blockId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid scheduleInstance) : base(owner, type, targetId, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, 80.0)
        {
        }
    }
}

namespace A
{
    /// <summary>
    /// Same line tracking as the ballast factory, but it publishes instances under the generic
    /// input block type and its own hierarchy template; unlike that factory, it is public and
    /// sealed.
    /// </summary>
    public sealed class DaliLineInputGenericDesignTimeBlockFactory : SympholightCore.Workflow.Model.DesignTimeBlockFactory, System.IDisposable
    {
        /// <summary>
        /// Subscribes at construction, so lines added afterwards are registered; the base gets the
        /// generic input BlockDefinition.
        /// </summary>
        internal DaliLineInputGenericDesignTimeBlockFactory(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, SympholightCore.DaliSL.ExternalDaliManager externalDaliManager) : base(A.DaliLineInputGenericBlockDefinition.BlockDefinition, HierarchyTemplate)
        {
            workflowModel = designTimeWorkflowModel;
            this.daliManager = externalDaliManager;
            this.daliManager.ExternalLineRemoved += new System.EventHandler<A.ExternalDaliLineEventArgs>(OnLineRemoved);
            this.daliManager.ExternalLineAdded += new System.EventHandler<A.ExternalDaliLineEventArgs>(OnLineAdded);
        }

        readonly SympholightCore.Workflow.Model.IDesignTimeWorkflowModel workflowModel;

        readonly SympholightCore.DaliSL.ExternalDaliManager daliManager;

        /// <summary>
        /// Differs from the ballast template only in its second key, its last key, and the number 6
        /// where the ballast template has 5.
        /// </summary>
        static readonly SympholightCore.Workflow.Model.HierarchyElement HierarchyTemplate = new SympholightCore.Workflow.Model.HierarchyElement(A.OPS.K(122427), A.OPS.K(133112), 90, 6, string.Empty, A.OPS.K(133149), true, true, false);

        /// <summary>
        /// Detaches from the manager only; per-line PropertyChanged handlers are removed in
        /// OnLineRemoved.
        /// </summary>
        public void Dispose()
        {
            daliManager.ExternalLineRemoved -= new System.EventHandler<A.ExternalDaliLineEventArgs>(OnLineRemoved);
            daliManager.ExternalLineAdded -= new System.EventHandler<A.ExternalDaliLineEventArgs>(OnLineAdded);
        }

        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Always attaches the shared generic input BlockDefinition to the new block, whichever
        /// target it is placed for.
        /// </summary>
        internal override SympholightCore.Workflow.Model.IDesignTimeBlock CreateBlockCore(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel model, string targetId, double x, double y, System.Guid tabView, System.Guid blockId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid scheduleInstance)
        {
            return new A.DaliLineInputGenericDesignTimeBlock(model, A.DaliLineInputGenericBlockDefinition.BlockDefinition, targetId, x, y, tabView, blockId, scheduleMode, scheduleInstance);
        }

        /// <summary>
        /// Registers one target instance per added line, with the Guid text as id and default(Guid)
        /// as the last constructor argument, then attaches the rename handler once the instance
        /// exists.
        /// </summary>
        void OnLineAdded(object sender, A.ExternalDaliLineEventArgs e)
        {
            SympholightCore.Workflow.Model.HierarchyElement emptyHierarchy = new SympholightCore.Workflow.Model.HierarchyElement(HierarchyTemplate)
            {
                DisplayName = e.ExternalLineEngine.DisplayName
            };
            SympholightCore.Workflow.Model.TargetInstance line;
            System.Guid functionBlockType = e.ExternalLineEngine.LineId;
            string id = functionBlockType.ToString();
            string displayName = e.ExternalLineEngine.DisplayName;
            string description = A.OPS.K(131364);

            SympholightCore.Workflow.Model.IBlockType manufacturedType = ManufacturedType;
            SympholightCore.Workflow.Model.HierarchyElement treeHierarchy = emptyHierarchy;
            functionBlockType = default;
            line = new SympholightCore.Workflow.Model.TargetInstance(id, displayName, description, manufacturedType, treeHierarchy, functionBlockType);

            workflowModel.AddTargetInstance(ManufacturedType, line);
            e.ExternalLineEngine.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnLinePropertyChanged);
        }

        /// <summary>
        /// Renames the first registered instance whose id equals the sender line's Guid text, using
        /// the fallback text when the line's display name is null.
        /// </summary>
        void OnLinePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == A.OPS.K(22986))
            {
                SympholightCore.DaliSL.ExternalDaliLine externalDaliLine = (SympholightCore.DaliSL.ExternalDaliLine)sender;
                System.Collections.Generic.List<SympholightCore.Workflow.Model.TargetInstance> list;
                if (externalDaliLine != null && workflowModel.AvailableTargetInstances.TryGetValue(ManufacturedType, out list))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        SympholightCore.Workflow.Model.TargetInstance targetInstance = list[i];
                        if (externalDaliLine.LineId.ToString() == targetInstance.Id)
                        {
                            string displayName = externalDaliLine.DisplayName ?? A.OPS.K(131381);
                            SympholightCore.Workflow.Model.HierarchyElement treeHierarchy = new SympholightCore.Workflow.Model.HierarchyElement(targetInstance.TreeHierarchy) { DisplayName = displayName };
                            targetInstance.DisplayName = displayName;
                            targetInstance.TreeHierarchy = treeHierarchy;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the rename handler, which works because delegates with the same target and
        /// method compare equal, then removes the instance whose id is the line's Guid text.
        /// </summary>
        void OnLineRemoved(object sender, A.ExternalDaliLineEventArgs e)
        {
            e.ExternalLineEngine.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnLinePropertyChanged);
            workflowModel.RemoveTargetInstance(ManufacturedType, e.ExternalLineEngine.LineId.ToString());
        }
    }
}
