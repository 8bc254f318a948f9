/*
 * Defines the ToneSensor block in three parts: a static specification holding property and port
 * descriptors and the BlockDefinition built from them, a design-time block that shows or hides two
 * output ports as properties change, and a group type that creates those blocks. Static field
 * initializers create the descriptors, then the static constructor attaches port attributes and
 * assembles BlockDefinition, so the definition is complete only once that constructor has
 * finished. ToneSensorBlock finds its TraceBarIndex and ActiveFrequency ports through the same
 * descriptor objects declared here, so those fields must stay the ones listed in the definition.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    internal static class ToneSensorBlockSpecification
    {
		/// <summary>
		/// The descriptor initializers further down use these identifiers. C# runs static field
		/// initializers in textual order, so these must stay above the descriptors, or the
		/// descriptors would receive null IDs.
		/// </summary>
		internal static readonly String TraceBarColourCode = OPS.K(123359);
        internal static readonly String TraceBarInitialised = OPS.K(123398);
		internal static readonly String BarsStayActivePropertyID = OPS.K(123449);
        internal static readonly String ActiveFrequencyPropName = OPS.K(123482);
        internal static readonly String HighToneIndicatorPropName = OPS.K(123509);
        internal static readonly String LowToneIndicatorPropName = OPS.K(123526);
        internal static readonly String SensitivityLevelPropName = OPS.K(123549);
        internal static readonly String TraceBarIndexPropName = OPS.K(123572);
        internal static readonly String TraceBarStatusPortName = OPS.K(123599);

        /// <summary>
        /// Assigned only at the end of the static constructor, after every port has received its
        /// attributes.
        /// </summary>
        internal static readonly IBlockType BlockDefinition;

        #region Properties

		/// <summary>
		/// Boolean property keyed by TraceBarColourCode whose value drives TraceBarIndex visibility
		/// in ToneSensorBlock.OnPropertyChanged; its default of true matches the hidden state that
		/// port is given in the static constructor.
		/// </summary>
		public static readonly BoolBlockPropertyDescriptor _TraceBarColourProperty = new BoolBlockPropertyDescriptor(
            /* Id                       */  TraceBarColourCode,
            /* Name                     */  OPS.K(123632),
            /* Default Value            */  true,
            /* Access                   */  WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            /* Description              */  OPS.K(123665),
            /* Category                 */  null);

        /// <summary>
        /// ToneSensorBlock.OnPropertyChanged does not check this property, so a change to it
        /// reaches only the base handler.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor _TraceBarInitialisedProperty = new BoolBlockPropertyDescriptor(
            /* Id                       */  TraceBarInitialised,
            /* Name                     */  OPS.K(123756),
            /* Default Value            */  true,
            /* Access                   */  WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            /* Description              */  OPS.K(123793),
            /* Category                 */  null);

        /// <summary>
        /// Drives ActiveFrequency visibility; its default of false leaves that port hidden,
        /// matching the PortHiddenAttribute(true) added in the static constructor.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor _BarsStayActiveProperty = new BoolBlockPropertyDescriptor(
             /* Id                       */  BarsStayActivePropertyID,
            /* Name                     */  OPS.K(123908),
            /* Default Value            */  false,
            /* Access                   */  WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            /* Description              */  OPS.K(123941),
            /* Category                 */  null);
        #endregion

        #region OUT Ports

        /// <summary>
        /// Each output port below is Active, has no connection mode and allows exactly one
        /// connection (minimum and maximum both 1). ActiveFrequency and TraceBarIndex carry Int64
        /// values, and the other three carry doubles.
        /// </summary>
        internal static readonly Int64PortDescriptor ActiveFrequencyOut = new Int64PortDescriptor(
            /* ID                       */  ActiveFrequencyPropName,
            /* Description              */  OPS.K(124048),
            /* Direction                */  PortDirection.Out,
            /* Mode                     */  AllowedPortModes.Active,
            /* Connection Mode          */  null,
            /* Min Connections          */  1,
            /* Max Connections          */  1);

        internal static readonly DoublePortDescriptor HighToneIndicatorOut = new DoublePortDescriptor(
            /* ID                       */  HighToneIndicatorPropName,
            /* Description              */  OPS.K(23394),
            /* Direction                */  PortDirection.Out,
            /* Mode                     */  AllowedPortModes.Active,
            /* Connection Mode          */  null,
            /* Min Connections          */  1,
            /* Max Connections          */  1);

        internal static readonly DoublePortDescriptor LowToneIndicatorOut = new DoublePortDescriptor(
            /* ID                       */  LowToneIndicatorPropName,
            /* Description              */  OPS.K(124071),
            /* Direction                */  PortDirection.Out,
            /* Mode                     */  AllowedPortModes.Active,
            /* Connection Mode          */  null,
            /* Min Connections          */  1,
            /* Max Connections          */  1);

        internal static readonly DoublePortDescriptor SensitivityLevelOut = new DoublePortDescriptor(
            /* ID                       */  SensitivityLevelPropName,
            /* Description              */  OPS.K(124090),
            /* Direction                */  PortDirection.Out,
            /* Mode                     */  AllowedPortModes.Active,
            /* Connection Mode          */  null,
            /* Min Connections          */  1,
            /* Max Connections          */  1);

        internal static readonly Int64PortDescriptor TraceBarIndexOut = new Int64PortDescriptor(
            /* ID                       */  TraceBarIndexPropName,
            /* Description              */  OPS.K(124109),
            /* Direction                */  PortDirection.Out,
            /* Mode                     */  AllowedPortModes.Active,
            /* Connection Mode          */  null,
            /* Min Connections          */  1,
            /* Max Connections          */  1);

        /// <summary>
        /// The event port takes only an ID and a description, and the static constructor gives it
        /// no attributes.
        /// </summary>
        internal static readonly EventOutPortDescriptor TraceBarStatusOut = new EventOutPortDescriptor(
            /* ID                       */  TraceBarStatusPortName,
            /* Description              */  OPS.K(124130));

		#endregion OUT Ports

        #region Initialisation

        /// <summary>
        /// Runs after all static field initializers above, so every descriptor already exists when
        /// attributes are added and BlockDefinition is assembled.
        /// </summary>
        static ToneSensorBlockSpecification()
        {
            // Each of the five value ports gets ScheduleBlock resume behaviour and the
            // unqueued-input attribute, each passed in its own one-element array.
            ActiveFrequencyOut.AddAttributes(new IPortAttribute[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock) });
            ActiveFrequencyOut.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

            HighToneIndicatorOut.AddAttributes(new IPortAttribute[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock) });
            HighToneIndicatorOut.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

            LowToneIndicatorOut.AddAttributes(new IPortAttribute[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock) });
            LowToneIndicatorOut.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

            SensitivityLevelOut.AddAttributes(new IPortAttribute[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock) });
            SensitivityLevelOut.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

            TraceBarIndexOut.AddAttributes(new IPortAttribute[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock) });
            TraceBarIndexOut.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            // TraceBarIndex and ActiveFrequency start hidden. ToneSensorBlock.OnPropertyChanged
            // looks up these attributes by PortHiddenAttribute.AttributeID and casts the result,
            // so both ports must keep one.
            TraceBarIndexOut.AddAttributes(new IPortAttribute[] { new PortHiddenAttribute(true) });

            ActiveFrequencyOut.AddAttributes(new IPortAttribute[] { new PortHiddenAttribute(true) });

            // Six ports and three properties go to BlockType as arrays. The last argument is an
            // empty array where BooleanComparerBlockSpecification passes null.
            BlockDefinition = new BlockType(
                OPS.K(124149),
                OPS.K(124182),
                false,
                false,
                new IPortDescriptor[] { 
                    ActiveFrequencyOut,
                    HighToneIndicatorOut,
                    LowToneIndicatorOut,
                    SensitivityLevelOut,
                    TraceBarIndexOut,
                    TraceBarStatusOut
                },
                new BlockPropertyDescriptor[] { 
                    _TraceBarColourProperty,
                    _TraceBarInitialisedProperty,
                    _BarsStayActiveProperty
                },
                new InterchangeableInputDescriptor[0]);
        }

        #endregion Initialisation
    }
    internal sealed class ToneSensorBlock : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// Forwards everything to TargetBasedDesignTimeBlock with the ToneSensor definition and the
        /// same 80d constant that BooleanComparerBlock uses.
        /// </summary>
        public ToneSensorBlock(
			IDesignTimeWorkflowModel model,
            string blockType,
            string layoutInfo,
            double x, 
            double y,
            Guid location,
            Guid id,
            WorkflowScheduleModes scheduleMode,
            Guid targetSystemPhysicalDevice)
            : base(model, ToneSensorBlockSpecification.BlockDefinition, blockType, layoutInfo, x, y, location, id, scheduleMode, targetSystemPhysicalDevice, 80d)
        {
        }

        #region Private Methods
        /// <summary>
        /// Ties port visibility to two boolean properties. BarsStayActive true shows
        /// ActiveFrequency and false hides it, while TraceBarColour true hides TraceBarIndex and
        /// false shows it. Any other property reaches only the base handler.
        /// </summary>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // The base handler runs first, and only then is the port visibility adjusted.
            base.OnPropertyChanged(property);

            if (property.Identifier == ToneSensorBlockSpecification.BarsStayActivePropertyID)
            {               
                // property must be non-null, because its Identifier is read above. A null Value
                // leaves the port's current Hidden state unchanged.
                Boolean? barsStayActive = (Boolean?) property?.Value;

                if (barsStayActive != null)
                {
                    PortHiddenAttribute hiddenAttribute = (PortHiddenAttribute) GetPort(ToneSensorBlockSpecification.ActiveFrequencyOut).GetAttribute(PortHiddenAttribute.AttributeID);
                    // Example: setting BarsStayActive to true gives Hidden = false, so
                    // ActiveFrequency appears; setting it back to false hides the port again.
                    hiddenAttribute.Hidden = !((Boolean)barsStayActive);
                }                
            }
			else if (property.Identifier == ToneSensorBlockSpecification.TraceBarColourCode)
            {
                Boolean? traceBarColour = (Boolean?) property?.Value;

                if (traceBarColour != null)
                {
                    PortHiddenAttribute hiddenAttribute = (PortHiddenAttribute) GetPort(ToneSensorBlockSpecification.TraceBarIndexOut).GetAttribute(PortHiddenAttribute.AttributeID);
                    // The double negation reduces to Hidden = traceBarColour: true hides
                    // TraceBarIndex and false shows it, the reverse of the BarsStayActive case
                    // above.
                    hiddenAttribute.Hidden = !(!(Boolean)traceBarColour);
                }
            }
        }
        #endregion Private Methods
    }

    internal sealed class ToneSensorGroupType : WYS
    {
        /// <summary>
        /// Matches BooleanComparerGroupType's hierarchy in its first argument and in the trailing
        /// string and flags, with 3 instead of 2 in the fourth position.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement(
            OPS.K(122427),
            OPS.K(124219),
            90,
            3,
            string.Empty,
            OPS.K(124246),
            true,
            true,
            false);

        public ToneSensorGroupType(
            IDevicesManager devicesManager,
            SAM sam,
            IEnumerable<ISystemDeviceType> systemPhysicalDevices,
            IDesignTimeWorkflowModel domainModel,
            ISynchronizationTarget synchronizationTarget)
            : base(ToneSensorBlockSpecification.BlockDefinition, devicesManager, sam, systemPhysicalDevices, domainModel, synchronizationTarget, Hierarchy)
        {
        }

        protected override IDesignTimeBlock D(IDesignTimeWorkflowModel model, string blockType, double x, double y, Guid location, Guid id, WorkflowScheduleModes scheduleMode, Guid targetSystemPhysicalDevice)
        {
            // The result of N(blockType) is passed to the new block as its serialized layout info.
            String serializedLayoutInfo = N(blockType);
            return new ToneSensorBlock(model, blockType, serializedLayoutInfo, x, y, location, id, scheduleMode, targetSystemPhysicalDevice);
        }
    }
}
