/*
 * Supplies design-time workflow pieces: an event-args wrapper that carries one interchangeable
 * input, block types that put a fixed port or property ahead of whatever the caller passes, and
 * two design-time blocks driven by the shared UseOuterPort boolean property. When that property
 * turns on, the blocks add the ExecuteReplacement event port and force every input data port
 * Active. When it turns off, they remove that port and restore each port's recorded mode. Both
 * block classes run the same logic over different bases, with a dictionary from data port to
 * recorded mode. The dictionary is fed by PortsChanged and InterchangeableInputsChanged handlers
 * and by the interchangeable-input type-change overrides. Descriptors are matched by reference
 * against the static instances in TriggerPortDescriptors, so only those exact objects take effect.
 */
namespace SympholightCore.Workflow.Model
{
    using System;

    /// <summary>
    /// Event payload holding one interchangeable input; the constructor stores the reference as
    /// given, so a null argument simply yields a null Input.
    /// </summary>
    public sealed class DesingTimeInputEventArgs: EventArgs
    {
        private readonly IDesignTimeInterchangeableInput m_input;

        public DesingTimeInputEventArgs(IDesignTimeInterchangeableInput input)
        {
            m_input = input;
        }

        public IDesignTimeInterchangeableInput Input { get { return m_input; } }
    }
}
namespace A
{
    using System;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Block type whose port list always starts with InnerBlockPortDescriptors.Execute and whose
    /// Identifier is recorded in a process-wide set, so IsInner can recognise it later from the id
    /// alone.
    /// </summary>
    internal class InnerBlockType : BlockType
    {
        /// <summary>
        /// This set is shared by all InnerBlockType instances and only grows. Registering the same identifier
        /// twice has no effect, and IsInner answers for any InnerBlockType type ever constructed.
        /// </summary>
        private static readonly HashSet<string> m_innerBlocks = new HashSet<string>();

        public InnerBlockType(string id, string name, bool hasVisibleIcon,
            IList<IPortDescriptor> ports = null, IList<BlockPropertyDescriptor> properties = null,
            IList<InterchangeableInputDescriptor> interchangeableInputs = null) :
            base(id, name, hasVisibleIcon, Ensure(ports), properties, interchangeableInputs)
        {
            // Identifier is read only after the base constructor has run, so the key registered is
            // whatever BlockType exposes as Identifier; entries are never removed, even if the
            // instance is discarded.
            m_innerBlocks.Add(Identifier);
        }

        public InnerBlockType(string id, string name, bool hasVisibleIcon, bool hasVisibleFrame,
            IList<IPortDescriptor> ports = null, IList<BlockPropertyDescriptor> properties = null,
            IList<InterchangeableInputDescriptor> interchangeableInputs = null) :
            base(id, name, hasVisibleIcon, hasVisibleFrame,
                Ensure(ports), properties, interchangeableInputs)
        {
            m_innerBlocks.Add(Identifier);
        }

        /// <summary>
        /// Only checks set membership, so it returns false for an id until some InnerBlockType with
        /// that Identifier has been constructed in this process.
        /// </summary>
        public static bool IsInner(string id)
        {
            return m_innerBlocks.Contains(id);
        }

        /// <summary>
        /// Builds a new list, so the caller's list is not modified, with Execute first and then the
        /// caller's ports in their order; for example [A, B] gives [Execute, A, B] and null gives
        /// [Execute]. No duplicate check is made, so passing Execute again yields it twice.
        /// </summary>
        private static IList<IPortDescriptor> Ensure(IList<IPortDescriptor> ports)
        {
            var res = new List<IPortDescriptor> { InnerBlockPortDescriptors.Execute };
            if (ports != null)
            {
                res.AddRange(ports);
            }
            return res;
        }
    }

    /// <summary>
    /// Adds no behaviour to DesignTimeBlockProperty&lt;double&gt;; it only limits construction to a
    /// BlockPropertyDescriptor&lt;double, double&gt; and forwards all three arguments to the base.
    /// </summary>
    internal sealed class MNM : DesignTimeBlockProperty<double>
    {
        public MNM(BlockPropertyDescriptor<double, double> desc, IDesignTimeBlock owner, double value) :
            base(desc, owner, value)
        {
        }
    }

    /// <summary>
    /// The struct and IConvertible constraints admit only value types implementing IConvertible,
    /// which includes enums; construction just forwards an EnumBlockPropertyDescriptor&lt;T&gt; to
    /// the base.
    /// </summary>
    internal sealed class ZNM<T> : DesignTimeBlockProperty<T>
        where T: struct, IConvertible
    {
        public ZNM(EnumBlockPropertyDescriptor<T> desc, IDesignTimeBlock owner, T value) :
            base(desc, owner, value)
        {
        }
    }

    /// <summary>
    /// Shared descriptor instances that the trigger-port block types and blocks compare by
    /// reference; a separately created descriptor with equal arguments is not recognised by those
    /// checks.
    /// </summary>
    internal static class TriggerPortDescriptors
    {
        public static int Reserved1;
        public static int Reserved2;

        /// <summary>
        /// Prepended to the property list of every TriggerPortBlockType; its bool value is what
        /// both trigger-port blocks react to in OnPropertyChanged and read in
        /// OnInterchangeableInputTypeChanged.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor UseOuterPort =
            new BoolBlockPropertyDescriptor(OPS.K(5990), OPS.K(6015), false,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(6044));

        
        public static readonly EventInPortDescriptor ExecuteReplacement;

        /// <summary>
        /// ExecuteReplacement is built here because AddAttributes must be called on it after
        /// construction. The static constructor runs before the class is first used, so the
        /// attribute is attached before any block creates a port from the descriptor.
        /// </summary>
        static TriggerPortDescriptors()
        {
            ExecuteReplacement = new EventInPortDescriptor(OPS.K(6163), OPS.K(6180));
            ExecuteReplacement.AddAttributes(new PortInputValuesUnqueuedAttribute());
        }
    }

    /// <summary>
    /// Block type whose property list always begins with UseOuterPort; ports and interchangeable
    /// inputs go to the base unchanged.
    /// </summary>
    internal sealed class TriggerPortBlockType : BlockType
    {
        /// <summary>
        /// Union keeps UseOuterPort first and drops any later element equal to one already taken,
        /// under the descriptors' default equality. So passing UseOuterPort again, or a repeated
        /// descriptor, keeps only its first occurrence, and a null list gives just [UseOuterPort].
        /// The result is copied into a new List before reaching the base.
        /// </summary>
        public TriggerPortBlockType(string id, string name, bool hasVisibleIcon,
            IList<IPortDescriptor> ports = null, IList<BlockPropertyDescriptor> properties = null,
            IList<InterchangeableInputDescriptor> interchangeableInputs = null) :
            base(id, name, hasVisibleIcon, ports,
                new List<BlockPropertyDescriptor>(new BlockPropertyDescriptor[] { TriggerPortDescriptors.UseOuterPort }.Union(properties ?? new BlockPropertyDescriptor[] { })),
                interchangeableInputs)
        {
        }

        /// <summary>
        /// Same property merge as the other constructor, with hasVisibleFrame passed through to the
        /// base.
        /// </summary>
        public TriggerPortBlockType(string id, string name, bool hasVisibleIcon, bool hasVisibleFrame,
            IList<IPortDescriptor> ports = null, IList<BlockPropertyDescriptor> properties = null,
            IList<InterchangeableInputDescriptor> interchangeableInputs = null) :
            base(id, name, hasVisibleIcon, hasVisibleFrame, ports,
                new List<BlockPropertyDescriptor>(new BlockPropertyDescriptor[] { TriggerPortDescriptors.UseOuterPort }.Union(properties ?? new BlockPropertyDescriptor[] { })),
                interchangeableInputs)
        {
        }
    }

    /// <summary>
    /// Design-time block whose UseOuterPort property toggles the ExecuteReplacement port and the
    /// Active or Passive mode of its input data ports, remembering each port's mode in a per-block
    /// dictionary.
    /// </summary>
    internal class TriggerPortDesignTimeBlock : DesignTimeBlock
    {
        /// <summary>
        /// Display name given to the added replacement port; null falls back to the descriptor's
        /// own DisplayName.
        /// </summary>
        private readonly string m_replacementExecutePortName;

        // stores on workflow creation or s*nip port changing mode
        private readonly Dictionary<IDesignTimeDataPort, PortMode> m_originalPortsModes = new Dictionary<IDesignTimeDataPort, PortMode>();

        /// <summary>
        /// Handlers are attached only after the base constructor returns, so any ports or inputs
        /// added during base construction raise no event seen here. Such ports stay unrecorded
        /// until a later event or UseOuterPort change, and an unrecorded port restores to Passive.
        /// </summary>
        public TriggerPortDesignTimeBlock(IDesignTimeWorkflowModel ownerWorkflow, IBlockType blockType, double x, double y, Guid targetId,
            Guid mainId, WorkflowScheduleModes scheduleMode,
            Guid revisionId, string replacementExecutePortName = null) :
            base(ownerWorkflow, blockType, x, y, targetId, mainId, scheduleMode, revisionId, 80.0)
        {
            m_replacementExecutePortName = replacementExecutePortName;
            PortsChanged += OnPortsChanged;
            InterchangeableInputsChanged += OnInterchangeableInputsChanged;
        }

        /// <summary>
        /// Same wiring as the first constructor, with an explicit id passed to the base.
        /// </summary>
        public TriggerPortDesignTimeBlock(IDesignTimeWorkflowModel ownerWorkflow, IBlockType blockType,
            string id, double x, double y, Guid targetId, Guid mainId, WorkflowScheduleModes scheduleMode,
            Guid revisionId, string replacementExecutePortName = null) : base(ownerWorkflow, blockType,
                id, x, y, targetId, mainId, scheduleMode, revisionId, 80.0)
        {
            m_replacementExecutePortName = replacementExecutePortName;
            PortsChanged += OnPortsChanged;
            InterchangeableInputsChanged += OnInterchangeableInputsChanged;
        }

        /// <summary>
        /// Clears the recorded modes and detaches both handlers before the base tears down, so
        /// collection changes made during base destruction no longer reach this block's dictionary.
        /// </summary>
        protected override void OnDestroy()
        {
            m_originalPortsModes.Clear();
            PortsChanged -= OnPortsChanged;
            InterchangeableInputsChanged -= OnInterchangeableInputsChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// This override does not call the base implementation, and properties other than
        /// UseOuterPort are ignored.
        /// </summary>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // The descriptor is matched by reference, so only the shared TriggerPortDescriptors.UseOuterPort instance
            // triggers the port switch.
            if (ReferenceEquals(property.Descriptor, TriggerPortDescriptors.UseOuterPort))
            {
                // The cast requires the UseOuterPort property object to be a
                // DesignTimeBlockProperty<bool>; any other implementation throws
                // InvalidCastException here.
                var v = ((DesignTimeBlockProperty<bool>)property).Value;
                if (v)
                {
                    // on property change add additional port                    
                    if (GetPort(TriggerPortDescriptors.ExecuteReplacement) == null)
                    {
                        // Enabling is idempotent: when the replacement port already exists,
                        // nothing is added and no mode is recorded or changed.
                        var portsToAdd = CreateDesignTimePorts(new List<IPortDescriptor> { TriggerPortDescriptors.ExecuteReplacement });
                        // A null result from CreateDesignTimePorts skips the whole step, leaving
                        // ports and modes untouched.
                        if (portsToAdd != null)
                        {
                            // Only one descriptor was requested, so only the first created port is
                            // renamed before being added.
                            var port = portsToAdd[0];
                            port.DisplayName = m_replacementExecutePortName ?? TriggerPortDescriptors.ExecuteReplacement.DisplayName;
                            // block replacement should by active to ignore triggering others
                            AddPorts(portsToAdd);
                            // This runs after AddPorts, so OnPortsChanged may already hold an
                            // entry for a newly added input data port. Each input data port's
                            // entry is then overwritten with its mode of the moment, and only
                            // after that is the port forced Active. Recording first is what lets
                            // the else branch restore the earlier mode.
                            for (int i = 0; i < Ports.Count; i++)
                            {
                                var port2 = Ports[i] as IDesignTimeDataPort;
                                if (port2 != null && ((port2.Direction & PortDirection.In) == PortDirection.In))
                                {
                                    m_originalPortsModes[port2] = port2.CurrentPortMode;
                                    port2.CurrentPortMode = PortMode.Active;
                                }
                            }
                            // Ports held inside interchangeable inputs are not in Ports, so they
                            // are handled separately, and only while the input's content type is
                            // Port.
                            for (int i = 0; i < InterchangeableInputs.Count; i++)
                            {
                                var input = InterchangeableInputs[i];
                                if (input.CurrentContentType == InterchangeableInputType.Port)
                                {
                                    var port3 = input.CurrentContent as IDesignTimeDataPort;
                                    if (port3 != null)
                                    {
                                        m_originalPortsModes[port3] = port3.CurrentPortMode;
                                        port3.CurrentPortMode = PortMode.Active;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // on property change remove additional port
                    RemovePorts(new IDesignTimePort[] { GetPort(TriggerPortDescriptors.ExecuteReplacement) });
                    // Restores each input data port from the dictionary. A port with no entry
                    // falls back to Passive: one recorded as Active before enabling returns to
                    // Active, while an unrecorded one becomes Passive. Entries are kept after
                    // restoring, and the next enable overwrites them.
                    for (int i2 = 0; i2 < Ports.Count; i2++)
                    {
                        var port4 = Ports[i2] as IDesignTimeDataPort;
                        if (port4 != null && (port4.Direction & PortDirection.In) == PortDirection.In)
                        {
                            PortMode mode;
                            if (!m_originalPortsModes.TryGetValue(port4, out mode))
                            {
                                mode = PortMode.Passive;
                            }
                            port4.CurrentPortMode = mode;
                        }
                    }
                    // Same restore for ports held by interchangeable inputs, with the same Passive
                    // fallback when no entry exists.
                    for (int i2 = 0; i2 < InterchangeableInputs.Count; i2++)
                    {
                        var input = InterchangeableInputs[i2];
                        if (input.CurrentContentType == InterchangeableInputType.Port)
                        {
                            var port5 = input.CurrentContent as IDesignTimeDataPort;
                            if (port5 != null)
                            {
                                PortMode mode;
                                if (!m_originalPortsModes.TryGetValue(port5, out mode))
                                {
                                    mode = PortMode.Passive;
                                }
                                port5.CurrentPortMode = mode;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs before an input switches content type. If the input currently holds a data port,
        /// that port's entry is dropped so the outgoing port leaves no recorded mode behind.
        /// newValue is not used.
        /// </summary>
        protected override void OnInterchangeableInputTypeIsChanging(IDesignTimeInterchangeableInput interchangeableInput, object newValue)
        {
            if (interchangeableInput.CurrentContentType == InterchangeableInputType.Port)
            {
                // reset state
                var p = interchangeableInput.CurrentContent as IDesignTimeDataPort;
                if (p != null)
                {
                    m_originalPortsModes.Remove(p);
                }
            }
        }

        /// <summary>
        /// Runs after the switch. A new port content has its current mode recorded and is then set
        /// to match UseOuterPort. For example, with UseOuterPort on, a port arriving Passive is
        /// recorded Passive and set Active, so a later disable returns it to Passive. oldContent is
        /// not used.
        /// </summary>
        protected override void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
        {
            if (interchangeableInput.CurrentContentType == InterchangeableInputType.Port)
            {
                // reset state
                var p = interchangeableInput.CurrentContent as IDesignTimeDataPort;
                if (p != null)
                {
                    m_originalPortsModes[p] = p.CurrentPortMode;
                    p.CurrentPortMode = (GetPropertyValue(TriggerPortDescriptors.UseOuterPort) ? PortMode.Active : PortMode.Passive);
                }
            }
        }

        /// <summary>
        /// Keeps the dictionary in step with inputs added to or removed from the block. Unlike the
        /// type-change override, Add neither checks CurrentContentType nor forces a mode. Move and
        /// Reset actions match no case and leave the dictionary as it is.
        /// </summary>
        private void OnInterchangeableInputsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        // OfType skips any item that is not an interchangeable input, and the
                        // as-cast skips inputs whose content is not a data port.
                        foreach (var input in e.NewItems.OfType<IDesignTimeInterchangeableInput>())
                        {
                            var p = input.CurrentContent as IDesignTimeDataPort;
                            if (p != null)
                            {
                                m_originalPortsModes[p] = p.CurrentPortMode;
                            }
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        foreach (var input in e.OldItems.OfType<IDesignTimeInterchangeableInput>())
                        {
                            var p = input.CurrentContent as IDesignTimeDataPort;
                            if (p != null)
                            {
                                m_originalPortsModes.Remove(p);
                            }
                        }
                        break;
                    }
                // New inputs' ports are recorded only when they have no entry yet, so an existing
                // recorded mode is not overwritten. Each old input's port is then dropped unless
                // that same input object is among NewItems.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    {
                        foreach (var input in e.NewItems.OfType<IDesignTimeInterchangeableInput>())
                        {
                            var p = input.CurrentContent as IDesignTimeDataPort;
                            if (p != null && !m_originalPortsModes.ContainsKey(p))
                            {
                                m_originalPortsModes[p] = p.CurrentPortMode;
                            }
                        }

                        foreach (var input in e.OldItems.OfType<IDesignTimeInterchangeableInput>())
                        {
                            var p = input.CurrentContent as IDesignTimeDataPort;
                            // Contains compares input objects, not the ports they hold.
                            if (p != null && !e.NewItems.Contains(input))
                            {
                                m_originalPortsModes.Remove(p);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Same bookkeeping for the block's own ports, limited to data ports whose Direction
        /// includes the In flag; output and non-data ports never enter the dictionary.
        /// </summary>
        void OnPortsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        foreach (var port in e.NewItems.OfType<IDesignTimeDataPort>())
                        {
                            if ((port.Direction & PortDirection.In) == PortDirection.In)
                            {
                                // Add overwrites any existing entry with the port's mode at the
                                // moment of insertion, even while UseOuterPort is on.
                                m_originalPortsModes[port] = port.CurrentPortMode;
                            }
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        foreach (var port in e.OldItems.OfType<IDesignTimeDataPort>())
                        {
                            if ((port.Direction & PortDirection.In) == PortDirection.In)
                            {
                                m_originalPortsModes.Remove(port);
                            }
                        }
                        break;
                    }
                // Replace records new input ports only if absent, then drops old ones unless the
                // same port object is among the new items.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    {
                        foreach (var port in e.NewItems.OfType<IDesignTimeDataPort>())
                        {
                            if ((port.Direction & PortDirection.In) == PortDirection.In && !m_originalPortsModes.ContainsKey(port))
                            {
                                m_originalPortsModes[port] = port.CurrentPortMode;
                            }
                        }

                        foreach (var port in e.OldItems.OfType<IDesignTimeDataPort>())
                        {
                            if ((port.Direction & PortDirection.In) == PortDirection.In && !e.NewItems.Contains(port))
                            {
                                m_originalPortsModes.Remove(port);
                            }
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Repeats TriggerPortDesignTimeBlock's UseOuterPort handling on a TargetBasedDesignTimeBlock
    /// base; here OnPropertyChanged and both type-change overrides call their base implementation
    /// first.
    /// </summary>
    internal class TriggerPortTargetBasedDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// Display name for the added replacement port; null falls back to the descriptor's
        /// DisplayName.
        /// </summary>
        private readonly string m_replacementExecutePortName;

        // stores on workflow creation or s*nip port changing mode
        private readonly Dictionary<IDesignTimeDataPort, PortMode> m_originalPortsModes = new Dictionary<IDesignTimeDataPort, PortMode>();

        /// <summary>
        /// Subscribes after the base constructor returns, so ports added during base construction
        /// are not recorded by the handlers and later restore to Passive.
        /// </summary>
        public TriggerPortTargetBasedDesignTimeBlock(IDesignTimeWorkflowModel ownerWorkflow, IBlockType blockType, string script, double x, double y,
            Guid targetId, Guid mainId, WorkflowScheduleModes scheduleMode,
            Guid revisionId, string replacementExecutePortName = null) :
            base(ownerWorkflow, blockType, script, x, y, targetId, mainId, scheduleMode, revisionId, 80.0)
        {
            m_replacementExecutePortName = replacementExecutePortName;
            PortsChanged += OnPortsChanged;
            InterchangeableInputsChanged += OnInterchangeableInputsChanged;
        }

        /// <summary>
        /// Same wiring as the other constructor, with a name passed to the base.
        /// </summary>
        public TriggerPortTargetBasedDesignTimeBlock(IDesignTimeWorkflowModel ownerWorkflow, IBlockType blockType, string script, string name, double x, double y,
            Guid targetId, Guid mainId, WorkflowScheduleModes scheduleMode,
            Guid revisionId, string replacementExecutePortName = null) :
                base(ownerWorkflow, blockType, script, name, x, y, targetId, mainId, scheduleMode, revisionId, 80.0)
        {
            m_replacementExecutePortName = replacementExecutePortName;
            PortsChanged += OnPortsChanged;
            InterchangeableInputsChanged += OnInterchangeableInputsChanged;
        }


        /// <summary>
        /// Clears entries and detaches handlers before base teardown, as in
        /// TriggerPortDesignTimeBlock.
        /// </summary>
        protected override void OnDestroy()
        {
            m_originalPortsModes.Clear();
            PortsChanged -= OnPortsChanged;
            InterchangeableInputsChanged -= OnInterchangeableInputsChanged;
            base.OnDestroy();
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // The base handles the property first, while the replacement port and port modes are
            // still in their previous state.
            base.OnPropertyChanged(property);

            if (ReferenceEquals(property.Descriptor, TriggerPortDescriptors.UseOuterPort))
            {
                // Throws InvalidCastException if the UseOuterPort property object is not a
                // DesignTimeBlockProperty<bool>.
                var v = ((DesignTimeBlockProperty<bool>)property).Value;
                if (v)
                {
                    // on property change add additional port                    
                    if (GetPort(TriggerPortDescriptors.ExecuteReplacement) == null)
                    {
                        // Reached only when no replacement port exists yet, so repeating a true
                        // value changes nothing.
                        var portsToAdd = CreateDesignTimePorts(new List<IPortDescriptor> { TriggerPortDescriptors.ExecuteReplacement });
                        if (portsToAdd != null)
                        {
                            var port = portsToAdd[0];
                            port.DisplayName = m_replacementExecutePortName ?? TriggerPortDescriptors.ExecuteReplacement.DisplayName;
                            // block replacement should by active to ignore triggering others
                            AddPorts(portsToAdd);
                            // Records each input data port's mode after AddPorts and before
                            // forcing it Active, overwriting any entry OnPortsChanged just made.
                            for (int i = 0; i < Ports.Count; i++)
                            {
                                var port2 = Ports[i] as IDesignTimeDataPort;
                                if (port2 != null && ((port2.Direction & PortDirection.In) == PortDirection.In))
                                {
                                    m_originalPortsModes[port2] = port2.CurrentPortMode;
                                    port2.CurrentPortMode = PortMode.Active;
                                }
                            }
                            // Ports inside interchangeable inputs are recorded and forced Active
                            // only while the input's content type is Port.
                            for (int i = 0; i < InterchangeableInputs.Count; i++)
                            {
                                var input = InterchangeableInputs[i];
                                if (input.CurrentContentType == InterchangeableInputType.Port)
                                {
                                    var port3 = input.CurrentContent as IDesignTimeDataPort;
                                    if (port3 != null)
                                    {
                                        m_originalPortsModes[port3] = port3.CurrentPortMode;
                                        port3.CurrentPortMode = PortMode.Active;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // on property change remove additional port
                    RemovePorts(new IDesignTimePort[] { GetPort(TriggerPortDescriptors.ExecuteReplacement) });
                    // Restores recorded modes, with Passive for any input data port lacking an
                    // entry; entries remain for the next enable to overwrite.
                    for (int i2 = 0; i2 < Ports.Count; i2++)
                    {
                        var port4 = Ports[i2] as IDesignTimeDataPort;
                        if (port4 != null && (port4.Direction & PortDirection.In) == PortDirection.In)
                        {
                            PortMode mode;
                            if (!m_originalPortsModes.TryGetValue(port4, out mode))
                            {
                                mode = PortMode.Passive;
                            }
                            port4.CurrentPortMode = mode;
                        }
                    }
                    // Same restore for interchangeable-input ports, again falling back to Passive.
                    for (int i2 = 0; i2 < InterchangeableInputs.Count; i2++)
                    {
                        var input = InterchangeableInputs[i2];
                        if (input.CurrentContentType == InterchangeableInputType.Port)
                        {
                            var port5 = input.CurrentContent as IDesignTimeDataPort;
                            if (port5 != null)
                            {
                                PortMode mode;
                                if (!m_originalPortsModes.TryGetValue(port5, out mode))
                                {
                                    mode = PortMode.Passive;
                                }
                                port5.CurrentPortMode = mode;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base runs first, then the outgoing data port's entry is removed; newValue is only
        /// passed on to the base.
        /// </summary>
        protected override void OnInterchangeableInputTypeIsChanging(IDesignTimeInterchangeableInput interchangeableInput, object newValue)
        {
            base.OnInterchangeableInputTypeIsChanging(interchangeableInput, newValue);

            if (interchangeableInput.CurrentContentType == InterchangeableInputType.Port)
            {
                // reset state
                var p = interchangeableInput.CurrentContent as IDesignTimeDataPort;
                if (p != null)
                {
                    m_originalPortsModes.Remove(p);
                }
            }
        }

        protected override void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
        {
            // The base runs first, then the new port is recorded and set according to
            // UseOuterPort, as in TriggerPortDesignTimeBlock.
            base.OnInterchangeableInputTypeChanged(interchangeableInput, oldContent);

            // With UseOuterPort off, the new port is forced Passive even if it arrived Active,
            // while its recorded mode stays Active.
            if (interchangeableInput.CurrentContentType == InterchangeableInputType.Port)
            {
                // reset state
                var p = interchangeableInput.CurrentContent as IDesignTimeDataPort;
                if (p != null)
                {
                    m_originalPortsModes[p] = p.CurrentPortMode;
                    p.CurrentPortMode = (GetPropertyValue(TriggerPortDescriptors.UseOuterPort) ? PortMode.Active : PortMode.Passive);
                }
            }
        }

        /// <summary>
        /// Mirrors the input bookkeeping of TriggerPortDesignTimeBlock: Add records, Remove drops,
        /// Replace records only absent ports and drops old ones whose input is not among NewItems.
        /// Other actions leave the dictionary unchanged.
        /// </summary>
        private void OnInterchangeableInputsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        foreach (var input in e.NewItems.OfType<IDesignTimeInterchangeableInput>())
                        {
                            var p = input.CurrentContent as IDesignTimeDataPort;
                            if (p != null)
                            {
                                m_originalPortsModes[p] = p.CurrentPortMode;
                            }
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        foreach (var input in e.OldItems.OfType<IDesignTimeInterchangeableInput>())
                        {
                            var p = input.CurrentContent as IDesignTimeDataPort;
                            if (p != null)
                            {
                                m_originalPortsModes.Remove(p);
                            }
                        }
                        break;
                    }
                // An existing entry for a new input's port is kept rather than overwritten.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    {
                        foreach (var input in e.NewItems.OfType<IDesignTimeInterchangeableInput>())
                        {
                            var p = input.CurrentContent as IDesignTimeDataPort;
                            if (p != null && !m_originalPortsModes.ContainsKey(p))
                            {
                                m_originalPortsModes[p] = p.CurrentPortMode;
                            }
                        }

                        foreach (var input in e.OldItems.OfType<IDesignTimeInterchangeableInput>())
                        {
                            var p = input.CurrentContent as IDesignTimeDataPort;
                            if (p != null && !e.NewItems.Contains(input))
                            {
                                m_originalPortsModes.Remove(p);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Tracks only data ports whose Direction includes In; other ports never enter the
        /// dictionary.
        /// </summary>
        void OnPortsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        foreach (var port in e.NewItems.OfType<IDesignTimeDataPort>())
                        {
                            if ((port.Direction & PortDirection.In) == PortDirection.In)
                            {
                                m_originalPortsModes[port] = port.CurrentPortMode;
                            }
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        foreach (var port in e.OldItems.OfType<IDesignTimeDataPort>())
                        {
                            if ((port.Direction & PortDirection.In) == PortDirection.In)
                            {
                                m_originalPortsModes.Remove(port);
                            }
                        }
                        break;
                    }
                // New ports are recorded only if absent; old ports are removed unless the same
                // port object also appears in NewItems.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    {
                        foreach (var port in e.NewItems.OfType<IDesignTimeDataPort>())
                        {
                            if ((port.Direction & PortDirection.In) == PortDirection.In && !m_originalPortsModes.ContainsKey(port))
                            {
                                m_originalPortsModes[port] = port.CurrentPortMode;
                            }
                        }

                        foreach (var port in e.OldItems.OfType<IDesignTimeDataPort>())
                        {
                            if ((port.Direction & PortDirection.In) == PortDirection.In && !e.NewItems.Contains(port))
                            {
                                m_originalPortsModes.Remove(port);
                            }
                        }
                        break;
                    }
            }
        }
    }
}
