/*
 * Defines the Time Fader block: static descriptors for its ports, enum properties and
 * interchangeable inputs (each of which can be either a port or a property) are assembled into one
 * shared block type by the static constructor, which also gives the fade time property a lower
 * bound. The design-time block adjusts double values while they are being edited. Fade time is
 * rounded to one decimal and raised to at least MinimumFadeTime, and minimum and maximum are kept
 * from crossing while both are properties. After the trigger port set property changes, it flips
 * the hidden flag on the six trigger input ports. The factory builds these design-time blocks with
 * the shared type.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    using Math = System.Math;

    public static class TimeFadeBlock
    {
        /// <summary>
        /// This field is not readonly and is read in two places: once when the static constructor
        /// builds the range attribute, and again on every fade time edit. Assigning it after the
        /// type is initialized therefore changes only the edit clamp, not the range attribute.
        /// </summary>
        public static double MinimumFadeTime = 0.2;

        public static readonly IBlockType Type;

        #region Port/Property Descriptions
        /// <summary>
        /// Each interchangeable input pairs a double port with a double property of the same name,
        /// and the last argument makes the property the initial content. The defaults are minimum
        /// 0, maximum 100, fade time 5 seconds and external value 0.
        /// </summary>
        public static readonly InterchangeableInputDescriptor MinValueInterchangeableInput = new InterchangeableInputDescriptor(new DoublePortDescriptor("MinValue", "Minimum Value", PortDirection.In, AllowedPortModes.Both, null, 1, 1),
            new DoubleBlockPropertyDescriptor("MinValue", "Minimum Value", 0, WorkflowPropertyAccess.FullAccess, "", null, new IBlockDataType[] { }), InterchangeableInputType.Property);
        public static readonly InterchangeableInputDescriptor MaxValueInterchangeableInput = new InterchangeableInputDescriptor(new DoublePortDescriptor("MaxValue", "Maximum Value", PortDirection.In, AllowedPortModes.Both, null, 1, 1),
            new DoubleBlockPropertyDescriptor("MaxValue", "Maximum Value", 100, WorkflowPropertyAccess.FullAccess, "", null, new IBlockDataType[] { }), InterchangeableInputType.Property);
        public static readonly InterchangeableInputDescriptor FadeTimeInterchangeableInput = new InterchangeableInputDescriptor(new DoublePortDescriptor("FadeTimeInSeconds", "Fade Time in Seconds", PortDirection.In, AllowedPortModes.Both, null, 1, 1),
            new DoubleBlockPropertyDescriptor("FadeTimeInSeconds", "Fade Time in Seconds", 5, WorkflowPropertyAccess.FullAccess, "", null, new IBlockDataType[] { }), InterchangeableInputType.Property);
        /// <summary>
        /// Unlike the three inputs above, the external value port allows only passive mode.
        /// </summary>
        public static readonly InterchangeableInputDescriptor ExternalValueInterchangeableInput = new InterchangeableInputDescriptor(new DoublePortDescriptor("ExternalValue", "External Value", PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
            new DoubleBlockPropertyDescriptor("ExternalValue", "Write External Value", 0, WorkflowPropertyAccess.FullAccess, "", null, new IBlockDataType[]{}), InterchangeableInputType.Property);

        /// <summary>
        /// TriggerPortSet defaults to DedicatedEvents. That default matches the initial hidden
        /// flags given in the static constructor: up, down and pause events are visible, while the
        /// bool flags and the single fade event are hidden.
        /// </summary>
        public static readonly EnumBlockPropertyDescriptor<FadeTriggerPortSet> TriggerPortSetProperty =
            new EnumBlockPropertyDescriptor<FadeTriggerPortSet>("TriggerPortSet", "Trigger Port Set", FadeTriggerPortSet.DedicatedEvents, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", "Workflow", new IBlockDataType[] { });
        public static readonly EnumBlockPropertyDescriptor<FadeRetriggerBehavior> RetriggerBehaviorProperty =
            new EnumBlockPropertyDescriptor<FadeRetriggerBehavior>("RetriggerBehavior", "Retrigger Behavior", FadeRetriggerBehavior.ContinueFading, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", "Workflow", new IBlockDataType[] { });
        public static readonly EnumBlockPropertyDescriptor<FadeToOppositeDirectionBehavior> FadeToOppositeDirectionBehaviorProperty =
            new EnumBlockPropertyDescriptor<FadeToOppositeDirectionBehavior>("FadeToOppositeDirectionBehavior", "Fade to Opposite Direction Behavior", FadeToOppositeDirectionBehavior.Pause, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", "Workflow", new IBlockDataType[] { });

        /// <summary>
        /// These are the six trigger inputs whose visibility follows TriggerPortSet. The reset and
        /// immediate up/down events below are not part of that set.
        /// </summary>
        public static readonly BoolPortDescriptor FadeUpBoolInPort = new BoolPortDescriptor("FadeUpFlag", "Fade Up Flag", PortDirection.In, AllowedPortModes.Both, null, 1, 1);
        public static readonly BoolPortDescriptor FadeDownBoolInPort = new BoolPortDescriptor("FadeDownFlag", "Fade Down Flag", PortDirection.In, AllowedPortModes.Both, null, 1, 1);
        public static readonly EventInPortDescriptor FadeUpEventPort = new EventInPortDescriptor("FadeUpEvent", "Fade Up Flag", null);
        public static readonly EventInPortDescriptor FadeDownEventPort = new EventInPortDescriptor("FadeDownEvent", "Fade Down Flag", null);
        public static readonly EventInPortDescriptor PauseEventPort = new EventInPortDescriptor("PauseEvent", "Pause Flag", null);
        public static readonly EventInPortDescriptor SingleFadeEventPort = new EventInPortDescriptor("SingleFadeEvent", "Fade Flag", null);
        public static readonly EventInPortDescriptor ResetEventPort = new EventInPortDescriptor("ResetEvent", "Reset Flag", null);
        public static readonly EventInPortDescriptor ImmediateUpEventPort = new EventInPortDescriptor("ImmediateUpEvent", "Immediate Up Flag", null);
        public static readonly EventInPortDescriptor ImmediateDownEventPort = new EventInPortDescriptor("ImmediateDownEvent", "Immediate Down Flag", null);

        /// <summary>
        /// These are the block outputs: fading state flags, stopped events, and the result value
        /// with its inverted counterpart.
        /// </summary>
        public static readonly BoolPortDescriptor IsFadingUpPort = new BoolPortDescriptor("IsFadingUp", "Is Fading Up Flag", PortDirection.Out, AllowedPortModes.Both, null, 1, 1);
        public static readonly BoolPortDescriptor IsFadingDownPort = new BoolPortDescriptor("IsFadingDown", "Is Fading Down Flag", PortDirection.Out, AllowedPortModes.Both, null, 1, 1);
        public static readonly EventOutPortDescriptor FadeUpStoppedEventPort = new EventOutPortDescriptor("FadeUpStoppedEvent", "Fade Up Stopped Flag", null);
        public static readonly EventOutPortDescriptor FadeDownStoppedEventPort = new EventOutPortDescriptor("FadeDownStoppedEvent", "Fade Down Stopped Flag", null);
        public static readonly DoublePortDescriptor ResultValuePort = new DoublePortDescriptor("ResultValue", "Result Value", PortDirection.Out, AllowedPortModes.Both, null, 1, 1);
        public static readonly DoublePortDescriptor InvertedResultValuePort = new DoublePortDescriptor("InvertedResultValue", "Inverted Result Value", PortDirection.Out, AllowedPortModes.Both, null, 1, 1);
        #endregion

        static TimeFadeBlock()
        {
            // Only the six trigger inputs receive a PortHiddenAttribute here, and they are the
            // only ports whose attribute OnPropertyChanged fetches and changes. Their initial
            // values reproduce the DedicatedEvents layout so a new block matches its default
            // property.
            Type = new BlockType("TimeFadeBlock", "Time Fader",
                fetchAndPropagatePortValuesOnConnect: true,
                ports: new IPortDescriptor[]
                {
                    FadeUpBoolInPort.AddAttributes(new PortHiddenAttribute(true)), FadeDownBoolInPort.AddAttributes(new PortHiddenAttribute(true)),
                    FadeUpEventPort.AddAttributes(new PortHiddenAttribute(false)), FadeDownEventPort.AddAttributes(new PortHiddenAttribute(false)),
                    PauseEventPort.AddAttributes(new PortHiddenAttribute(false)), SingleFadeEventPort.AddAttributes(new PortHiddenAttribute(true)),
                    ResetEventPort, ImmediateUpEventPort, ImmediateDownEventPort,
                    IsFadingUpPort, IsFadingDownPort, FadeUpStoppedEventPort, FadeDownStoppedEventPort, ResultValuePort, InvertedResultValuePort
                },
                properties: new BlockPropertyDescriptor[]
                {
                    TriggerPortSetProperty, RetriggerBehaviorProperty, FadeToOppositeDirectionBehaviorProperty
                },
                interchangableInputs: new[]{
                    MinValueInterchangeableInput, MaxValueInterchangeableInput, FadeTimeInterchangeableInput, ExternalValueInterchangeableInput
                }
            );

            // This is added after the type is built and takes MinimumFadeTime's current value,
            // giving the fade time property the range 0.2 to double.MaxValue. OnPropertyIsChanging
            // enforces the same lower bound on edits.
            FadeTimeInterchangeableInput.PropertyDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(MinimumFadeTime, double.MaxValue));
        }
    }

    public sealed class TimeFadeDesignTimeBlock : DesignTimeBlock
    {
        /// <summary>
        /// All construction is passed to the base class, with a minimum connector name width of 80.
        /// </summary>
        public TimeFadeDesignTimeBlock(IDesignTimeWorkflowModel owner,
            IBlockType type, double posX, double posY, Guid tabView, Guid blockId,
            WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, type, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, connectorNameMinWidth: 80)
        {
        }

        /// <summary>
        /// This runs before a property takes a new value and may replace that value through the ref
        /// parameter. Only properties whose runtime type is double are touched, so the unboxing
        /// cast below is safe for them.
        /// </summary>
        protected override bool OnPropertyIsChanging(IDesignTimeBlockProperty property, ref object newValue)
        {
            if (property.CurrentDataType.RuntimeValueType == typeof(double))
            {
                double curVal = (double)newValue;
                // Fade time is rounded first and clamped second. For example, 0.14 rounds to 0.1,
                // which is below 0.2, so it becomes 0.2; 3.46 rounds to 3.5 and is kept.
                if (property.Descriptor.Equals(TimeFadeBlock.FadeTimeInterchangeableInput.PropertyDescriptor))
                {
                    curVal = Round(curVal, 1);
                    if (curVal < TimeFadeBlock.MinimumFadeTime)
                    {
                        curVal = TimeFadeBlock.MinimumFadeTime;
                    }
                }
                else if (property.Descriptor.Equals(TimeFadeBlock.MaxValueInterchangeableInput.PropertyDescriptor) &&
                    (GetInput(TimeFadeBlock.MinValueInterchangeableInput).CurrentContentType == InterchangeableInputType.Property) && 
                    curVal < (double)((DesignTimeBlockProperty)GetInput(TimeFadeBlock.MinValueInterchangeableInput).CurrentContent).Value)
                {
                    // The maximum is raised to the minimum only while the MinValue input holds a
                    // property rather than a connected port, since only a property has a
                    // design-time value to compare against. For example, with minimum 10, typing a
                    // maximum of 5 stores 10. The other value is never moved.
                    curVal = (double)((DesignTimeBlockProperty)GetInput(TimeFadeBlock.MinValueInterchangeableInput).CurrentContent).Value;
                }
                else if (property.Descriptor.Equals(TimeFadeBlock.MinValueInterchangeableInput.PropertyDescriptor) &&
                    (GetInput(TimeFadeBlock.MaxValueInterchangeableInput).CurrentContentType == InterchangeableInputType.Property) && 
                    curVal > (double)((DesignTimeBlockProperty)GetInput(TimeFadeBlock.MaxValueInterchangeableInput).CurrentContent).Value)
                {
                    // This mirrors the maximum case: with maximum 100 and the MaxValue input
                    // holding a property, typing a minimum of 150 stores 100.
                    curVal = (double)((DesignTimeBlockProperty)GetInput(TimeFadeBlock.MaxValueInterchangeableInput).CurrentContent).Value;
                }

                // The adjusted value is written back boxed so the base call and the caller see it.
                // Other doubles, such as the external value, pass through unchanged apart from
                // this re-boxing.
                newValue = curVal;
            }

            // The base implementation decides whether the change goes ahead, using the possibly
            // adjusted value.
            return base.OnPropertyIsChanging(property, ref newValue);
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // The base handling runs first; only a change of TriggerPortSet then alters port
            // visibility.
            base.OnPropertyChanged(property);
            if (property.Descriptor == TimeFadeBlock.TriggerPortSetProperty)
            {
                // BoolDataPorts shows only the two bool flags. DedicatedEvents shows the up, down
                // and pause events. SingleEvent shows only the single fade event. All shows all
                // six. Every case sets all six flags, so switching from any layout to another
                // leaves no stale visibility.
                switch (((IDesignTimeBlockProperty<FadeTriggerPortSet>) property).Value)
                {
                    case FadeTriggerPortSet.BoolDataPorts:
                        (GetPort(TimeFadeBlock.FadeUpBoolInPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = false;
                        (GetPort(TimeFadeBlock.FadeDownBoolInPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = false;
                        (GetPort(TimeFadeBlock.FadeUpEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = true;
                        (GetPort(TimeFadeBlock.FadeDownEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = true;
                        (GetPort(TimeFadeBlock.PauseEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = true;
                        (GetPort(TimeFadeBlock.SingleFadeEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = true;
                        break;
                    case FadeTriggerPortSet.DedicatedEvents:
                        (GetPort(TimeFadeBlock.FadeUpBoolInPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = true;
                        (GetPort(TimeFadeBlock.FadeDownBoolInPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = true;
                        (GetPort(TimeFadeBlock.FadeUpEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = false;
                        (GetPort(TimeFadeBlock.FadeDownEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = false;
                        (GetPort(TimeFadeBlock.PauseEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = false;
                        (GetPort(TimeFadeBlock.SingleFadeEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = true;
                        break;
                    case FadeTriggerPortSet.SingleEvent:
                        (GetPort(TimeFadeBlock.FadeUpBoolInPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = true;
                        (GetPort(TimeFadeBlock.FadeDownBoolInPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = true;
                        (GetPort(TimeFadeBlock.FadeUpEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = true;
                        (GetPort(TimeFadeBlock.FadeDownEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = true;
                        (GetPort(TimeFadeBlock.PauseEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = true;
                        (GetPort(TimeFadeBlock.SingleFadeEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = false;
                        break;
                    case FadeTriggerPortSet.All:
                        (GetPort(TimeFadeBlock.FadeUpBoolInPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = false;
                        (GetPort(TimeFadeBlock.FadeDownBoolInPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = false;
                        (GetPort(TimeFadeBlock.FadeUpEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = false;
                        (GetPort(TimeFadeBlock.FadeDownEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = false;
                        (GetPort(TimeFadeBlock.PauseEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = false;
                        (GetPort(TimeFadeBlock.SingleFadeEventPort).GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute).Hidden = false;
                        break;
                    default:
                        // Any value outside the four enum members throws instead of leaving the
                        // ports in their previous layout.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// This scales by 10 to the power of digits, rounds to a whole number with Math.Round's
        /// default midpoint-to-even rule, and scales back. For example, 2.46 becomes 24.6, then 25,
        /// then 2.5, while 0.25 becomes 2.5, then 2, then 0.2.
        /// </summary>
        private static double Round(double value, int digits)
        {
            double mult = Math.Pow(10, digits);
            double adjusted = value * mult;
            return Math.Round(adjusted) / mult;
        }
    }

    internal class TimeFadeBlockFactory : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement BlockTypeHierarchy = new HierarchyElement("Time Fader", "Time Fader", 10, 4, String.Empty, "", true, true, false);

        /// <summary>
        /// Every block from this factory uses the shared TimeFadeBlock.Type and the "Time Fader"
        /// hierarchy entry.
        /// </summary>
        public TimeFadeBlockFactory()
            : base(TimeFadeBlock.Type, BlockTypeHierarchy)
        {
        }

        /// <summary>
        /// Always false for this factory.
        /// </summary>
        public override bool CreatesInstanceBasedBlocks
        {
            get
            { return false; }
        }

        /// <summary>
        /// The idString argument is not used; each new block gets the shared type and the caller's
        /// position, tab, id and schedule settings.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(
            IDesignTimeWorkflowModel owner, string idString, double posX, double posY, Guid tabView, Guid blockId,
            WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            return new TimeFadeDesignTimeBlock(owner, TimeFadeBlock.Type, posX, posY, tabView, blockId,
                scheduleMode, scheduleInstance);
        }
    }
}
