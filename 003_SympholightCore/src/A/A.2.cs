/*
 * Defines two workflow designer block types, each with its descriptor set and factory, plus one
 * standalone block property descriptor. Each static description class builds its port descriptors
 * in field initializers and then builds a block type from them in its static constructor. The
 * block classes look those descriptors up with GetPort, and each factory exposes a single Instance
 * that creates blocks of its type. The AoMatrix block has a row and column pair of interchangeable
 * inputs only while its boolean selector port's data type is JBM.kg; each input can be an object
 * port or a boolean property. Its overrides and PortModeChanged handlers keep those inputs on the
 * output's data type and tie their port modes to the output's. The DataOutput block adds nothing
 * but a constructor over 21 active output ports, and the property descriptor is design-time only
 * and marked not serializable.
 */
using System;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Sympholight.EDmx.Plugin.Resources;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    /// <summary>
    /// Holds the descriptors of the AoMatrix block type. C# runs static field initializers in
    /// textual order before the static constructor body, so OutputPort and SelectorPort already
    /// exist when BlockType is created from them.
    /// </summary>
    internal static class AoMatrixBlockDescription
    {
        #region Standard Designer API
        #region "Block Type and Port/Property/InterchangeableInput Descriptions

        #region Block Type

        /// <summary>
        /// Assigned once in the static constructor. AoMatrixBlock and AoMatrixBlockFactory both
        /// hand this same instance to their base classes.
        /// </summary>
        public static readonly IBlockType BlockType;

        /// <summary>
        /// Runs once, before any static member of the class is first read, so every reader of
        /// BlockType sees it fully built.
        /// </summary>
        static AoMatrixBlockDescription()
        {
            // Only the output and the selector are listed in the type's port array, output first.
            // The row and column interchangeable inputs are not part of the type;
            // AoMatrixBlock.RebuildInterchangeableInputs creates them per block.
            BlockType = new global::SympholightCore.Workflow.Model.BlockType(
                "AoMatrix",
                "",
                true,
                new IPortDescriptor[]
                {
                    OutputPort,
                    SelectorPort
                },
                null,
                null);
        }
        #endregion

        #region Ports

        /// <summary>
        /// Gets the Output port descriptor.
        /// </summary>
        public static readonly IPortDescriptor OutputPort =
            new global::SympholightCore.Workflow.Model.Descriptors.ObjectPortDescriptor(
                Resource_ui.PortName_Output,
                Resource_ui.PortDescription_Output,
                global::SympholightCore.Workflow.Model.PortDirection.Out,
                global::SympholightCore.Workflow.Model.AllowedPortModes.Both);

        /// <summary>
        /// Gets the boolean selector input port descriptor.
        /// </summary>
        public static readonly IPortDescriptor SelectorPort =
            new global::SympholightCore.Workflow.Model.Descriptors.BoolPortDescriptor(
                Resource_ui.ISPortName_Out, 
                Resource_ui.ISPortDescription_Out,
                global::SympholightCore.Workflow.Model.PortDirection.In,
                global::SympholightCore.Workflow.Model.AllowedPortModes.Both);
        #endregion
        #endregion

        #region InterchangeableInputDescriptors
        #region Interchangeable input

        #region Factory method

        /// <summary>
        /// Creates an Interchangeable Input descriptor made of an object port and a boolean property.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        /// <param name="suggestedMode">The suggested mode.</param>
        /// <returns>
        /// The interchangeable input descriptor.
        /// </returns>
        public static InterchangeableInputDescriptor CreateInterchangeableInputDescriptor(string baseName, global::SympholightCore.Workflow.Model.AllowedPortModes suggestedMode)
        {
            // Both names are the same base name behind different resource prefixes. For base name
            // "Row", the port name is ISPortName_Core_ followed by "Row", and the property name is
            // ISPropertyName_Core_ followed by "Row".
            var portName = GetInterchangeableInputPortName(baseName);
            var propertyName = GetInterchangeableInputName(baseName);
            // Port form of the input: an object-typed In port whose allowed modes come from the
            // caller. Both shown callers pass AllowedPortModes.Both.
            var dataPortDescriptor = new global::SympholightCore.Workflow.Model.Descriptors.ObjectPortDescriptor(
                portName, propertyName, global::SympholightCore.Workflow.Model.PortDirection.In, suggestedMode);

            // Property form of the same input. It reuses the two names, starts at false, is
            // readable at design time and run time, and has a description made by inserting the
            // property name into a resource format string.
            var booleanPropertyDescriptor = new global::SympholightCore.Workflow.Model.Descriptors.BoolBlockPropertyDescriptor(
           portName,
           propertyName,
           false,
           global::SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable,
           string.Format(Resource_ui.ISPropertyDescription_Of_Core, propertyName));

            // Pairs the port and property forms into one descriptor, with
            // InterchangeableInputType.Port as the third argument. RebuildInterchangeableInputs
            // creates inputs from the descriptor's InitialType and checks the resulting content
            // type rather than assuming either form.
            return new global::SympholightCore.Workflow.Model.Descriptors.InterchangeableInputDescriptor(
                dataPortDescriptor, 
                booleanPropertyDescriptor, 
               global::SympholightCore.Workflow.Model.InterchangeableInputType.Port);
        }

        #endregion

        #region Get Labels

        /// <summary>
        /// Gets the interchangeable input name.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        /// <returns>
        /// The prefixed interchangeable input name.
        /// </returns>
        public static string GetInterchangeableInputName(string baseName)
        {
            // Plain string concatenation, where a null base name counts as empty and the result is
            // then just the prefix. The port-name method below behaves the same way.
            return Resource_ui.ISPropertyName_Core_ + baseName;
        }

        /// <summary>
        /// Gets the interchangeable input port name.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        /// <returns>
        /// The prefixed interchangeable input port name.
        /// </returns>
        public static string GetInterchangeableInputPortName(string baseName)
        {
            // Uses a different resource prefix from GetInterchangeableInputName, so one base name
            // yields a port name and a property name that differ only in their prefix.
            return Resource_ui.ISPortName_Core_ + baseName;
        }

        #endregion

        #endregion
        #endregion
        #endregion
    }

    /// <summary>
    /// Design-time AoMatrix block. Its interchangeable inputs exist only while the selector's data
    /// type is JBM.kg. A data type change on a port or property is copied to the other inputs. The
    /// modes of the input ports and the output port are set from one another through two
    /// PortModeChanged handlers.
    /// </summary>
    internal sealed class AoMatrixBlock : DesignTimeBlock
    {
        /// <summary>
        /// Cached in the constructor and compared by reference in OnPortDataTypeChanged to
        /// recognise a selector change.
        /// </summary>
        private readonly DVM selectorPort;
        /// <summary>
        /// Cached in the constructor. New or switched interchangeable inputs take its data type,
        /// and their port mode is set from its mode.
        /// </summary>
        private readonly DVM outputPort;

        public AoMatrixBlock(IDesignTimeWorkflowModel parentWorkflow, double x, double y, Guid parentBlockInstanceId, Guid blockInstanceId, WorkflowScheduleModes workflowModScheduleMode, Guid fillerId) : base(parentWorkflow, AoMatrixBlockDescription.BlockType, x, y, parentBlockInstanceId, blockInstanceId, workflowModScheduleMode, fillerId, 80d)
        {
            // Both fields must be set before RebuildInterchangeableInputs runs, because it reads
            // the selector's data type and the output's data type. The explicit casts throw
            // InvalidCastException if GetPort returns a port that is not a DVM.
            selectorPort = (DVM)GetPort(AoMatrixBlockDescription.SelectorPort);
            outputPort = (DVM)GetPort(AoMatrixBlockDescription.OutputPort);
            // The handler walks whatever InterchangeableInputs holds at the time it fires, so this
            // single subscription needs no rewiring when the inputs are rebuilt.
            outputPort.PortModeChanged += new System.EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<SympholightCore.Workflow.Model.PortMode>>(OnOutputPortModeChanged);

            // The inputs are built here, during construction, and rebuilt whenever the selector's
            // type changes.
            RebuildInterchangeableInputs();
        }

        #region overrides

        /// <summary>
        /// Called when the data type of a port is changed.
        /// </summary>
        /// <param name="port">The port.</param>
        protected override void OnPortDataTypeChanged(IDesignTimeDataPort port)
        {
            // Base handling runs first; the block then spreads the new type to the ports it keeps
            // in step.
            base.OnPortDataTypeChanged(port);
            // A selector type change rebuilds the row and column inputs and leaves the other types alone.
            if (ReferenceEquals(port, selectorPort))
            {
                RebuildInterchangeableInputs();
                // Returning here stops the selector's own type from being copied onto the output
                // or onto the freshly built inputs.
                return;
            }

            // The output port is skipped when it is the port that changed. For any other port
            // except the selector, the output takes on that port's data type, so the output and the
            // row and column inputs keep one shared type.
            if (!ReferenceEquals(port, outputPort))
            {

                outputPort.CurrentDataType = port.CurrentDataType;
            }

            // Also runs when the output itself changed, so an output type change reaches every
            // input. When one input changed, that input is skipped by reference and every other
            // input is set. Example: with Row in port form and Col in property form, a new type on
            // Row's port goes to the output and to Col's property.
            for (int idx = 0; idx < InterchangeableInputs.Count; idx++)
            {
                var ii = InterchangeableInputs[idx];
                // Reference comparison against the changed port. An input holding the port that
                // raised the change is not assigned its own type again.
                if (!ReferenceEquals(ii.CurrentContent, port))
                {
                    // The content type decides the cast. Port content is an IDesignTimeDataPort
                    // and any other content is an IDesignTimeBlockProperty; the opposite cast
                    // would throw.
                    if (ii.CurrentContentType ==
                                       global::SympholightCore.Workflow.Model.InterchangeableInputType.Port)
                    {
                        ((IDesignTimeDataPort)ii.CurrentContent).CurrentDataType = port.CurrentDataType;
                    }
                    else
                    {
                        ((IDesignTimeBlockProperty)ii.CurrentContent).CurrentDataType =
                            port.CurrentDataType;
                    }
                }
            }
        }

        /// <summary>
        /// Called when the data type of a property is changed.
        /// </summary>
        /// <param name="property">The property.</param>
        protected override void OnPropertyDataTypeChanged(
              global::SympholightCore.Workflow.Model.IDesignTimeBlockProperty property)
        {
            // Same propagation as OnPortDataTypeChanged, but with the changed property as the
            // source: each interchangeable input whose content is not this property takes its data
            // type.
            base.OnPropertyDataTypeChanged(property);

            for (int idx = 0; idx < InterchangeableInputs.Count; idx++)
            {
                var ii = InterchangeableInputs[idx];
                // Only the input holding the changed property is skipped. With the row and column
                // pair present, that leaves the other input to update.
                if (!ReferenceEquals(ii.CurrentContent, property))
                {
                    // Cast chosen by content type, as in OnPortDataTypeChanged.
                    if (ii.CurrentContentType ==
                                       global::SympholightCore.Workflow.Model.InterchangeableInputType.Port)
                    {
                        ((IDesignTimeDataPort)ii.CurrentContent).CurrentDataType = property.CurrentDataType;
                    }
                    else
                    {
                        ((IDesignTimeBlockProperty)ii.CurrentContent).CurrentDataType =
                            property.CurrentDataType;
                    }
                }
            }
        }

        /// <summary>
        /// Called when [interchangeable input type is changing].
        /// </summary>
        /// <param name="interchangeableInput">The interchangeable input.</param>
        /// <param name="newValue">The new value.</param>
        protected override void OnInterchangeableInputTypeIsChanging(global::SympholightCore.Workflow.Model.IDesignTimeInterchangeableInput interchangeableInput,
            object newValue)
        {
            // Runs before the content switches, while CurrentContent still returns the outgoing
            // content. OnInputPortModeChanged can therefore be detached from an outgoing port
            // here; OnInterchangeableInputTypeChanged does the matching attach.
            base.OnInterchangeableInputTypeIsChanging(interchangeableInput, newValue);
            // Only port contents are ever subscribed in this class, so only the port form needs
            // detaching. A property content is left alone.
            if (interchangeableInput.CurrentContentType == global::SympholightCore.Workflow.Model.InterchangeableInputType.Port)
            {
                ((global::SympholightCore.Workflow.Model.IDesignTimeDataPort) interchangeableInput.CurrentContent).PortModeChanged -= new System.EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<SympholightCore.Workflow.Model.PortMode>>(this.OnInputPortModeChanged);
            }
        }

        /// <summary>
        /// Called when [interchangeable input type changed].
        /// </summary>
        /// <param name="interchangeableInput">The interchangeable input.</param>
        /// <param name="oldContent">The old content.</param>
        protected override void OnInterchangeableInputTypeChanged(global::SympholightCore.Workflow.Model.IDesignTimeInterchangeableInput interchangeableInput,
            global::SympholightCore.Workflow.Model.IInterchangeableInputContent oldContent)
        {
            // Counterpart of OnInterchangeableInputTypeIsChanging: the new content is wired up and
            // given the output's data type.
            base.OnInterchangeableInputTypeChanged(interchangeableInput, oldContent);
            // A property content only receives the output's data type, because port modes apply to
            // the port form alone.
            if (interchangeableInput.CurrentContentType ==
                global::SympholightCore.Workflow.Model.InterchangeableInputType.Port)
            {
                // Safe to cast, because the content type was just checked to be Port.
                var port = (IDesignTimeDataPort) interchangeableInput.CurrentContent;
                // Subscribes the new port so that its mode changes reach OnInputPortModeChanged.
                // This matches the detach done when the content switches away again.
                port.PortModeChanged += new EventHandler<
                    ValueChangedEventArgs<global::SympholightCore.Workflow.Model.PortMode>>(OnInputPortModeChanged);
                // The new port takes the output's current data type, so switching forms never
                // leaves an input on a different type from the output.
                port.CurrentDataType = outputPort.CurrentDataType;
                // The new port takes a mode opposite to the output's. An Active output gives a
                // Static input, and any other output mode gives an Active input.
                port.CurrentPortMode =
                    outputPort.CurrentPortMode == global::SympholightCore.Workflow.Model.PortMode.Active
                        ? global::SympholightCore.Workflow.Model.PortMode.Static
                        : global::SympholightCore.Workflow.Model.PortMode.Active;
            }
            else
            {
                ((global::SympholightCore.Workflow.Model.IDesignTimeBlockProperty) interchangeableInput.CurrentContent)
                    .CurrentDataType = outputPort.CurrentDataType;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Handles a mode change on any port-form input. The output takes the input's previous mode
        /// and every port-form input takes the new one, so the inputs move together. Example: the
        /// row port goes from Static to Active, so the output is set to Static and both row and
        /// column ports to Active.
        /// </summary>
        private void OnInputPortModeChanged(object sendingInstance,
            Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<global::SympholightCore.Workflow.Model.PortMode>
                eventArgs)
        {
            // Assigned before the loop. If this assignment raises the output's PortModeChanged,
            // OnOutputPortModeChanged sets the inputs first, and the loop then sets them all to
            // NewValue.
            outputPort.CurrentPortMode = eventArgs.OldValue;
            // Walks the current inputs by index.
            for (int idx = 0; idx < InterchangeableInputs.Count; idx++)
            {
                var ii = InterchangeableInputs[idx];
                // Property-form inputs have no port mode and are skipped.
                if (ii.CurrentContentType == global::SympholightCore.Workflow.Model.InterchangeableInputType.Port)
                {
                    ((IDesignTimeDataPort) ii.CurrentContent).CurrentPortMode = eventArgs.NewValue;
                }
            }
        }

        /// <summary>
        /// Handles a mode change on the output. Each port-form input is given a mode derived from
        /// the output's previous mode.
        /// </summary>
        private void OnOutputPortModeChanged(object sendingInstance,
            Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<global::SympholightCore.Workflow.Model.PortMode>
                eventArgs)
        {
            // Active maps to Active, and any other old mode maps to Static. Example: the output
            // goes from Active to Static, so OldValue is Active and every port input becomes
            // Active. When the output goes from Static to Active, every port input becomes Static.
            var inversePortMode = eventArgs.OldValue == global::SympholightCore.Workflow.Model.PortMode.Active
                ? global::SympholightCore.Workflow.Model.PortMode.Active
                : global::SympholightCore.Workflow.Model.PortMode.Static;

            // Same walk as in OnInputPortModeChanged: property-form inputs are skipped and
            // port-form inputs are set.
            for (int idx = 0; idx < InterchangeableInputs.Count; idx++)
            {
                var ii = InterchangeableInputs[idx];
                // Only port contents have a CurrentPortMode to set.
                if (ii.CurrentContentType == global::SympholightCore.Workflow.Model.InterchangeableInputType.Port)
                {
                    ((IDesignTimeDataPort) ii.CurrentContent).CurrentPortMode = inversePortMode;
                }
            }
        }

        /// <summary>
        /// Rebuilds the interchangeable inputs from scratch. Every existing input is unsubscribed
        /// and removed, and a new Row and Col pair is built only when the selector's data type is
        /// the JBM.kg instance. For any other selector type, the block is left with no
        /// interchangeable inputs.
        /// </summary>
        private void RebuildInterchangeableInputs()
        {
            // Removal comes first, so repeated rebuilds never stack a second pair or leave a
            // handler attached to a discarded port.
            RemoveAllInterchangeableInputs();
            // Reference equality, not value equality: only the exact JBM.kg object matches.
            if (ReferenceEquals(selectorPort.CurrentDataType, JBM.kg))
            {
                // Row input: a descriptor from the Row base name with AllowedPortModes.Both. The
                // input is then created for this block in the descriptor's initial content type.
                var iiInPortDescriptor = AoMatrixBlockDescription.CreateInterchangeableInputDescriptor(Resource_ui.ISInPort_Name_Row, AllowedPortModes.Both);
                var iiInPort = iiInPortDescriptor.CreateDesignTimeInterchangeableInput(this, iiInPortDescriptor.InitialType);
                // Whichever form the input starts in gets the output's data type.
                if (iiInPort.CurrentContentType == InterchangeableInputType.Port)
                {
                    // The cast is safe inside the Port branch.
                    var dataPort = (IDesignTimeDataPort)iiInPort.CurrentContent;
                    dataPort.CurrentDataType = outputPort.CurrentDataType;
                    // Only the port form is subscribed, which matches what
                    // RemoveAllInterchangeableInputs and OnInterchangeableInputTypeIsChanging
                    // later detach.
                    dataPort.PortModeChanged += new EventHandler<ValueChangedEventArgs<PortMode>>(OnInputPortModeChanged);
                }
                else
                {
                    ((IDesignTimeBlockProperty)iiInPort.CurrentContent).CurrentDataType = outputPort.CurrentDataType;
                }

                // Column input, built the same way from the Col base name.
                var iiOutPortDescriptor = AoMatrixBlockDescription.CreateInterchangeableInputDescriptor(Resource_ui.ISOutPort_Name_Col, AllowedPortModes.Both);
                var iiOutPort = iiOutPortDescriptor.CreateDesignTimeInterchangeableInput(this, iiOutPortDescriptor.InitialType);
                // Same form check, typing and subscription as for the row input.
                if (iiOutPort.CurrentContentType == InterchangeableInputType.Port)
                {
                    var dataPort = (IDesignTimeDataPort)iiOutPort.CurrentContent;
                    dataPort.CurrentDataType = outputPort.CurrentDataType;
                    dataPort.PortModeChanged += new EventHandler<ValueChangedEventArgs<PortMode>>(OnInputPortModeChanged);
                }
                else
                {
                    ((IDesignTimeBlockProperty)iiOutPort.CurrentContent).CurrentDataType = outputPort.CurrentDataType;
                }

                // Both inputs are added in one call, row first, after their types and handlers are
                // set, so they join the block already matching the output.
                AddInterchangeableInputs(new IDesignTimeInterchangeableInput[] { iiInPort, iiOutPort });
            }
        }

        /// <summary>
        /// Empties InterchangeableInputs. OnInputPortModeChanged is detached from each port-form
        /// input before removal, so discarded ports no longer call back into this block.
        /// </summary>
        private void RemoveAllInterchangeableInputs()
        {
            // The detach loop runs over the list before anything is removed, so every index is
            // still valid.
            for (int idx = 0; idx < InterchangeableInputs.Count; idx++)
            {
                var ii = InterchangeableInputs[idx];
                // Property-form inputs were never subscribed and need no detaching.
                if (ii.CurrentContentType == InterchangeableInputType.Port)
                {
                    ((IDesignTimeDataPort)ii.CurrentContent).PortModeChanged -= new System.EventHandler<Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<SympholightCore.Workflow.Model.PortMode>>(OnInputPortModeChanged);
                }
            }

            // Skips the removal call when there is nothing to remove, as after a rebuild with a
            // selector type other than JBM.kg.
            if (InterchangeableInputs.Count > 0)
            {
                // Removes the whole range from index 0, using the count read at the time of the
                // call.
                RemoveInterchangeableInputs(0, InterchangeableInputs.Count);
            }
        }
        #endregion

    }

    /// <summary>
    /// Factory for AoMatrix blocks. The constructor is private, so Instance is the only instance
    /// this class creates.
    /// </summary>
    internal sealed class AoMatrixBlockFactory : DesignTimeBlockFactory
    {
        #region standard

        /// <summary>
        /// Initializes a new instance of the <see cref="AoMatrixBlockFactory"/> class.
        /// </summary>
        private AoMatrixBlockFactory() : base(AoMatrixBlockDescription.BlockType, Hierarchy)
        {
        }

        /// <summary>
        /// Must stay above Instance. Static initializers run in textual order, so Hierarchy is set
        /// before the Instance initializer calls the constructor that passes it to the base;
        /// swapping the two would pass null.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement("DataOut", Resource_ui.DisplayName, 50, 8, string.Empty, Resource_ui.IconName);
        /// <summary>
        /// Created once during type initialization, after Hierarchy.
        /// </summary>
        public static AoMatrixBlockFactory Instance = new AoMatrixBlockFactory();
        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the factory creates instance based blocks. 
        /// </summary>
        /// <value>
        ///   <see langword="true"/> if the factory creates instance based blocks; otherwise, <see langword="false"/>.
        /// </value>
        public override bool CreatesInstanceBasedBlocks => false;

        #endregion

        #region Block creation

        /// <summary>
        /// Creates a design time block using the supplied parameters.
        /// </summary>
        /// <param name="workflowModel">The workflow to which the block is added.</param>
        /// <param name="xCoordinate">The X coordinate.</param>
        /// <param name="yCoordinate">The Y coordinate.</param>
        /// <param name="blockInstanceId">The block instance id of the new block.</param>
        /// <param name="parentBlockInstanceId">The block instance id of block containing this block.</param>
        /// <param name="scheduleMode">The schedule mode.</param>
        /// <param name="fillerId">The filler block id.</param>
        /// <returns>
        /// The created block.
        /// </returns>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string blockTypeId, double xCoordinate, double yCoordinate,
            Guid blockInstanceId, Guid parentBlockInstanceId, WorkflowScheduleModes scheduleMode, Guid fillerId)
        {
            // Each call builds a new AoMatrixBlock from the supplied model, coordinates, ids,
            // schedule mode and filler id.
            return new AoMatrixBlock(workflowModel, xCoordinate, yCoordinate, blockInstanceId, parentBlockInstanceId, scheduleMode, fillerId);
        }
        #endregion

    }
    /// <summary>
    /// Holds the descriptors of the DataOutput block type. As in AoMatrixBlockDescription, the port
    /// fields are initialized before the static constructor builds BlockType, so none of the 21
    /// entries in its port array is null.
    /// </summary>
    internal static class DataOutputBlockDescription
    {
        #region "Block Type and Port/Property/InterchangeableInput Descriptions

        #region Block Type

        /// <summary>
        /// Read by DataOutputBlock and DataOutputBlockFactory. The factory also reads its
        /// DisplayName for the hierarchy element.
        /// </summary>
        public static readonly IBlockType BlockType;

        /// <summary>
        /// Runs once, before the first read of any static member, so BlockType and the port fields
        /// it uses are complete together.
        /// </summary>
        static DataOutputBlockDescription()
        {
            // The array order, not the field declaration order below, is the order the block type
            // receives; the two differ around the row and column count ports. Every listed port is
            // an Out port limited to Active mode and marked with
            // ResumeAfterPauseBehavior.PushPortValue.
            BlockType = new global::SympholightCore.Workflow.Model.BlockType(
                "DataOutput",
                "",
                false,
                new IPortDescriptor[]
                {
                    StringInputPort,
                    StringInputMacrosPort,
                    StringInputMacrosBlacklistedPort,
                    StringInputMacrosPipePort,
                    BooleanInputPort,
                    DoubleInputPort,
                    IntegerInputPort,
                    PeakBrightnessPort,
                    BrightnessUpperLimitPort,
                    SingleColumnPort,
                    SingleRowPort,
                    GridOfBrightPort,
                    NumberOfColumnsPort,
                    RowNumberPort,
                    ColumnNumberPort,
                    NumberOfRowsPort,
                    PixelNumberPort,
                    SerialAddressPort,
                    PortTypePort,
                    HasComponentPort,
                    HasSweepPort
                },
                null,
                null);
        }
        #endregion

        #region Ports

        /// <summary>
        /// Gets the string input port descriptor.
        /// </summary>
        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor StringInputPort =
            new global::SympholightCore.Workflow.Model.Descriptors.StringPortDescriptor(
                Resource_ui.PortName_StringInput,
                Resource_ui.PortDescription_StringInput,
                global::SympholightCore.Workflow.Model.PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        /// <summary>
        /// Gets the string input macros port descriptor.
        /// </summary>
        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor StringInputMacrosPort =
            new global::SympholightCore.Workflow.Model.Descriptors.StringPortDescriptor(
                Resource_ui.PortName_StringInputMacros,
                Resource_ui.PortDescription_StringInputMacros,
                global::SympholightCore.Workflow.Model.PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        /// <summary>
        /// Gets the blacklisted string input macros port descriptor.
        /// </summary>
        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor StringInputMacrosBlacklistedPort =
            new global::SympholightCore.Workflow.Model.Descriptors.StringPortDescriptor(
                Resource_ui.PortName_StringInputMacros_blacklisted,
                Resource_ui.PortDescription_StringInputMacros_blacklisted,
                global::SympholightCore.Workflow.Model.PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        /// <summary>
        /// Gets the piped string input macros port descriptor.
        /// </summary>
        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor StringInputMacrosPipePort =
            new global::SympholightCore.Workflow.Model.Descriptors.StringPortDescriptor(
                Resource_ui.PortName_StringInputMacros_pipe,
                Resource_ui.PortDescription_StringInputMacros_pipe,
                global::SympholightCore.Workflow.Model.PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        /// <summary>
        /// Gets the boolean input port descriptor.
        /// </summary>
        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor BooleanInputPort =
            new global::SympholightCore.Workflow.Model.Descriptors.BoolPortDescriptor(
                Resource_ui.PortName_BooleanInput,
                Resource_ui.PortDescription_BooleanInput,
                global::SympholightCore.Workflow.Model.PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        /// <summary>
        /// Gets the double input port descriptor.
        /// </summary>
        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor DoubleInputPort =
            new global::SympholightCore.Workflow.Model.Descriptors.DoublePortDescriptor(
                Resource_ui.PortName_DoubleInput,
                Resource_ui.PortDescription_DoubleInput,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        /// <summary>
        /// Gets the integer input port descriptor.
        /// </summary>
        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor IntegerInputPort =
            new global::SympholightCore.Workflow.Model.Descriptors.Int64PortDescriptor(
                Resource_ui.PortName_IntegerInput,
                Resource_ui.PortDescription_IntegerInput,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        /// <summary>
        /// The two brightness ports are doubles. Like every port here, they are Out, Active-only,
        /// and marked to push their value when resuming after a pause.
        /// </summary>
        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor PeakBrightnessPort =
            new global::SympholightCore.Workflow.Model.Descriptors.DoublePortDescriptor(
                Resource_ui.PortName_Peak_Brightness,
                Resource_ui.PortDescription_Peak_Brightness,
                global::SympholightCore.Workflow.Model.PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor BrightnessUpperLimitPort =
            new global::SympholightCore.Workflow.Model.Descriptors.DoublePortDescriptor(
                Resource_ui.PortName_Brightness_UpperLimit,
                Resource_ui.PortDescription_Brightness_UpperLimit,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        /// <summary>
        /// SingleColumn, SingleRow and GridOfBright are string ports.
        /// </summary>
        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor SingleColumnPort =
            new global::SympholightCore.Workflow.Model.Descriptors.StringPortDescriptor(
                Resource_ui.PortName_SingleColumn,
                Resource_ui.PortDescription_SingleColumn,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor SingleRowPort =
            new global::SympholightCore.Workflow.Model.Descriptors.StringPortDescriptor(
                Resource_ui.PortName_SingleRow,
                Resource_ui.PortDescription_SingleRow,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor GridOfBrightPort =
            new global::SympholightCore.Workflow.Model.Descriptors.StringPortDescriptor(
                Resource_ui.PortName_GridOfBright,
                Resource_ui.PortDescription_GridOfBright,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        /// <summary>
        /// The ports from here through PixelNumber are Int64 ports. In the BlockType array,
        /// NumberOfColumns comes before RowNumber and ColumnNumber, and NumberOfRows after them.
        /// </summary>
        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor NumberOfColumnsPort =
            new global::SympholightCore.Workflow.Model.Descriptors.Int64PortDescriptor(
                Resource_ui.PortName_NumberOfColumns,
                Resource_ui.PortDescription_NumberOfColumns,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor RowNumberPort =
            new global::SympholightCore.Workflow.Model.Descriptors.Int64PortDescriptor(
                Resource_ui.PortName_RowNumber,
                Resource_ui.PortDescription_RowNumber,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor ColumnNumberPort =
            new global::SympholightCore.Workflow.Model.Descriptors.Int64PortDescriptor(
                Resource_ui.PortName_ColumnNumber,
                Resource_ui.PortDescription_ColumnNumber,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor NumberOfRowsPort =
            new global::SympholightCore.Workflow.Model.Descriptors.Int64PortDescriptor(
                Resource_ui.PortName_NumberOfRows,
                Resource_ui.PortDescription_NumberOfRows,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor PixelNumberPort =
            new global::SympholightCore.Workflow.Model.Descriptors.Int64PortDescriptor(
                Resource_ui.PortName_PixelNumber,
                Resource_ui.PortDescription_PixelNumber,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        /// <summary>
        /// SerialAddress and PortType are string ports.
        /// </summary>
        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor SerialAddressPort =
            new global::SympholightCore.Workflow.Model.Descriptors.StringPortDescriptor(
                Resource_ui.PortName_SerialAddress,
                Resource_ui.PortDescription_SerialAddress,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor PortTypePort =
            new global::SympholightCore.Workflow.Model.Descriptors.StringPortDescriptor(
                Resource_ui.PortName_PortType,
                Resource_ui.PortDescription_PortType,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        /// <summary>
        /// The last two ports are booleans, listed last in the BlockType array as well.
        /// </summary>
        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor HasComponentPort =
            new global::SympholightCore.Workflow.Model.Descriptors.BoolPortDescriptor(
                Resource_ui.PortName_Has_Component,
                Resource_ui.PortDescription_Has_Component,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        public static readonly global::SympholightCore.Workflow.Model.Descriptors.IPortDescriptor HasSweepPort =
            new global::SympholightCore.Workflow.Model.Descriptors.BoolPortDescriptor(
                Resource_ui.PortName_Has_Sweep,
                Resource_ui.PortDescription_Has_Sweep,
                PortDirection.Out,
                AllowedPortModes.Active).AddAttributes(
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

        #endregion
        #endregion
    }
    /// <summary>
    /// Design-time DataOutput block. It only passes the DataOutput block type, its position, ids,
    /// schedule mode, filler id and 80d to the base, as AoMatrixBlock does with its own type.
    /// </summary>
    internal sealed class DataOutputBlock : DesignTimeBlock
    {
        /// <summary>
        /// No port lookups or event wiring are needed, because this block has no logic tying its
        /// ports together.
        /// </summary>
        public DataOutputBlock(IDesignTimeWorkflowModel parentWorkflow, double x, double y, Guid parentBlockInstanceId, Guid blockInstanceId, WorkflowScheduleModes workflowModScheduleMode, Guid fillerId) : base(parentWorkflow, DataOutputBlockDescription.BlockType, x, y, parentBlockInstanceId, blockInstanceId, workflowModScheduleMode, fillerId, 80d)
        {

        }
    }

    /// <summary>
    /// Factory for DataOutput blocks, built like AoMatrixBlockFactory with a private constructor
    /// and a single Instance.
    /// </summary>
    internal sealed class DataOutputBlockFactory : DesignTimeBlockFactory
    {
        #region standard

        /// <summary>
        /// Initializes a new instance of the <see cref="DataOutputBlockFactory"/> class.
        /// </summary>
        private DataOutputBlockFactory() : base(DataOutputBlockDescription.BlockType, Hierarchy)
        {
        }

        /// <summary>
        /// Reading DataOutputBlockDescription.BlockType here runs that class's static constructor
        /// first, so DisplayName comes from a fully built block type. Hierarchy must stay above
        /// Instance for the same initialization-order reason as in AoMatrixBlockFactory.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement(Resource_ui.Category_DataOut,
            DataOutputBlockDescription.BlockType.DisplayName, 110, 9, string.Empty, Resource_ui.IconName);
        /// <summary>
        /// Created during type initialization, after Hierarchy is set.
        /// </summary>
        public static DataOutputBlockFactory Instance = new DataOutputBlockFactory();
        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the factory creates instance based blocks. 
        /// </summary>
        /// <value>
        ///   <see langword="true"/> if the factory creates instance based blocks; otherwise, <see langword="false"/>.
        /// </value>
        public override bool CreatesInstanceBasedBlocks => false;

        #endregion

        #region Block creation

        /// <summary>
        /// Creates a design time block using the supplied parameters.
        /// </summary>
        /// <param name="workflowModel">The workflow to which the block is added.</param>
        /// <param name="xCoordinate">The X coordinate.</param>
        /// <param name="yCoordinate">The Y coordinate.</param>
        /// <param name="blockInstanceId">The block instance id of the new block.</param>
        /// <param name="parentBlockInstanceId">The block instance id of block containing this block.</param>
        /// <param name="scheduleMode">The schedule mode.</param>
        /// <param name="fillerId">The filler block id.</param>
        /// <returns>
        /// The created block.
        /// </returns>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string blockTypeId, double xCoordinate, double yCoordinate,
            Guid blockInstanceId, Guid parentBlockInstanceId, WorkflowScheduleModes scheduleMode, Guid fillerId)
        {
            // Each call returns a new DataOutputBlock built from the supplied arguments.
            return new DataOutputBlock(workflowModel, xCoordinate, yCoordinate, blockInstanceId, parentBlockInstanceId, scheduleMode, fillerId);
        }
        #endregion

    }
    /// <summary>
    /// Holds the FriendlyHardware block property descriptor, built and configured once during type
    /// initialization.
    /// </summary>
    internal static class FriendlyHardwarePropertyDescription
    {
        #region "Block Type and Port/Property/InterchangeableInput Descriptions

        #region Property

        /// <summary>
        /// Set in the static constructor. The attribute added there is in place before any code can
        /// read this field, because the static constructor finishes before first access.
        /// </summary>
        public static readonly StringDescriptionPairBlockPropertyDescriptor FriendlyHardwareProperty;

        static FriendlyHardwarePropertyDescription()
        {
            // A string-description-pair property that is design-time only. Its default is a
            // StringDescriptionPair built from OPS.K(9957). It carries the CategoryText_TargetId
            // resource and TargetBasedDesignTimeBlock.TargetIdCategoryText as its last two
            // arguments.
            FriendlyHardwareProperty = new StringDescriptionPairBlockPropertyDescriptor(
               Resource_ui.PropertyName_FriendlyHardware,
               Resource_ui.PropertyDescription_FriendlyHardware,
               new StringDescriptionPair(OPS.K(9957)),
               WorkflowPropertyAccess.DesignTimeOnly,
               Resource_ui.CategoryText_TargetId,
               TargetBasedDesignTimeBlock.TargetIdCategoryText);
            // Adds BlockPropertyPropertyNotSerializableAttribute after construction, inside the
            // same static constructor, so no reader sees the descriptor without it.
            FriendlyHardwareProperty.AddAttributes(new BlockPropertyPropertyNotSerializableAttribute());
        }

        #endregion

        #endregion
    }
}
