/*
 * Builds, once per application domain, the shared descriptors for a constant-value block: a list
 * of five data types, a typed input and output port for each of those types, two bool properties,
 * four event input ports, and the block type itself. The Text strings and the four event ports are
 * set by field initializers, which run first, in textual order. The static constructor then builds
 * the data-type list, the ten typed ports and the two properties, attaches port attributes, and
 * last assembles Definition from the double port pair and agn. Every descriptor is a static shared
 * object, so an attribute added here applies wherever that descriptor is used.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    internal static partial class ConstantBlockDescriptors
    {
        /// <summary>
        /// Five data types: Int64, double, bool, string and object.
        /// </summary>
        public static readonly IBlockDataType[] DataTypes;
        /// <summary>
        /// Stays null until the static constructor finishes; it is assigned last because its port
        /// and property arrays read fields set earlier in that constructor.
        /// </summary>
        public static readonly IBlockType Definition;
        /// <summary>
        /// These eight strings come from field initializers, which run before the static
        /// constructor body.
        /// </summary>
        public static string Text1 = OPS.K(104748);
        public static string Text2 = OPS.K(104769);
        public static string Text3 = OPS.K(104784);
        public static string Text4 = OPS.K(104813);
        private static string Text5 = OPS.K(104856);
        private static string Text6 = OPS.K(104893);
        public static string Text7 = OPS.K(104964);
        private static string Text8 = OPS.K(104989);
        /// <summary>
        /// Both bool properties default to false, are readable at design time and runtime, and pass
        /// the same sixth argument and an empty data-type list.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor agn;
        public static readonly BoolBlockPropertyDescriptor ago;
        /// <summary>
        /// Each typed port below is null until the static constructor assigns it; the first access
        /// to any static member from another class runs that constructor first.
        /// </summary>
        internal static readonly DoublePortDescriptor DoubleInput;
        internal static readonly Int64PortDescriptor Int64Input;
        internal static readonly BoolPortDescriptor BoolInput;
        internal static readonly StringPortDescriptor StringInput;
        internal static readonly ObjectPortDescriptor ObjectInput;
        internal static readonly DoublePortDescriptor DoubleOutput;
        internal static readonly Int64PortDescriptor Int64Output;
        internal static readonly BoolPortDescriptor BoolOutput;
        internal static readonly StringPortDescriptor StringOutput;
        internal static readonly ObjectPortDescriptor ObjectOutput;
        /// <summary>
        /// These four event input ports are built by field initializers, so they already exist when
        /// the static constructor body starts; they share their third argument with each other and
        /// with the sixth argument of agn and ago.
        /// </summary>
        internal static readonly EventInPortDescriptor agp = new EventInPortDescriptor(OPS.K(104060), OPS.K(104095), OPS.K(65921));
        internal static readonly EventInPortDescriptor agq = new EventInPortDescriptor(OPS.K(104126), OPS.K(104147), OPS.K(65921));
        internal static readonly EventInPortDescriptor agr = new EventInPortDescriptor(OPS.K(104190), OPS.K(104229), OPS.K(65921));
        internal static readonly EventInPortDescriptor ags = new EventInPortDescriptor(OPS.K(104274), OPS.K(104305), OPS.K(65921));
        static ConstantBlockDescriptors()
        {
            // The order fixes the list's indexes: Int64 first, then double, bool, string and
            // object. The double entry comes from DoubleBlockProperty.Type, while the others use
            // each data type's Instance.
            DataTypes = new IBlockDataType[]
			{
                Int64BlockDataType.Instance,
				DoubleBlockProperty.Type,
                BoolBlockDataType.Instance,
                StringBlockDataType.Instance,
                ObjectBlockDataType.Instance
			};
            // All five inputs pass the same second and fifth arguments, and all five outputs pass
            // another shared pair. Within each direction the ports differ only by their first
            // argument and value type, and each port allows both port modes.
            DoubleInput = new DoublePortDescriptor(OPS.K(103080), OPS.K(61700), PortDirection.In, AllowedPortModes.Both, OPS.K(61705), 1, 1);
            Int64Input = new Int64PortDescriptor(OPS.K(103107), OPS.K(61700), PortDirection.In, AllowedPortModes.Both, OPS.K(61705), 1, 1);
            BoolInput = new BoolPortDescriptor(OPS.K(103132), OPS.K(61700), PortDirection.In, AllowedPortModes.Both, OPS.K(61705), 1, 1);
            StringInput = new StringPortDescriptor(OPS.K(103155), OPS.K(61700), PortDirection.In, AllowedPortModes.Both, OPS.K(61705), 1, 1);
            ObjectInput = new ObjectPortDescriptor(OPS.K(103182), OPS.K(61700), PortDirection.In, AllowedPortModes.Both, OPS.K(61705), 1, 1);
            DoubleOutput = new DoublePortDescriptor(OPS.K(103209), OPS.K(61847), PortDirection.Out, AllowedPortModes.Both, OPS.K(61854), 1, 1);
            Int64Output = new Int64PortDescriptor(OPS.K(103232), OPS.K(61847), PortDirection.Out, AllowedPortModes.Both, OPS.K(61854), 1, 1);
            BoolOutput = new BoolPortDescriptor(OPS.K(103253), OPS.K(61847), PortDirection.Out, AllowedPortModes.Both, OPS.K(61854), 1, 1);
            StringOutput = new StringPortDescriptor(OPS.K(103272), OPS.K(61847), PortDirection.Out, AllowedPortModes.Both, OPS.K(61854), 1, 1);
            ObjectOutput = new ObjectPortDescriptor(OPS.K(103295), OPS.K(61847), PortDirection.Out, AllowedPortModes.Both, OPS.K(61854), 1, 1);
            agn = new BoolBlockPropertyDescriptor(OPS.K(103318), OPS.K(103357), false, global::SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(103396), OPS.K(65921), Array.Empty<IBlockDataType>());
            ago = new BoolBlockPropertyDescriptor(OPS.K(103638), OPS.K(103683), false, global::SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(103732), OPS.K(65921), Array.Empty<IBlockDataType>());
            // Every input port gets an unqueued-values attribute.
            DoubleInput.AddAttributes(new IPortAttribute[]
            {
                new PortInputValuesUnqueuedAttribute()
            });
            Int64Input.AddAttributes(new IPortAttribute[]
            {
                new PortInputValuesUnqueuedAttribute()
            });
            BoolInput.AddAttributes(new IPortAttribute[]
            {
                new PortInputValuesUnqueuedAttribute()
            });
            StringInput.AddAttributes(new IPortAttribute[]
            {
                new PortInputValuesUnqueuedAttribute()
            });
            ObjectInput.AddAttributes(new IPortAttribute[]
            {
                new PortInputValuesUnqueuedAttribute()
            });
            // The outputs receive the same unqueued attribute here. Further down they also get a
            // resume-after-pause attribute set to ScheduleBlock, so each output ends up with two
            // attributes from two separate calls.
            DoubleOutput.AddAttributes(new IPortAttribute[]
            {
                new PortInputValuesUnqueuedAttribute()
            });
            Int64Output.AddAttributes(new IPortAttribute[]
            {
                new PortInputValuesUnqueuedAttribute()
            });
            BoolOutput.AddAttributes(new IPortAttribute[]
            {
                new PortInputValuesUnqueuedAttribute()
            });
            StringOutput.AddAttributes(new IPortAttribute[]
            {
                new PortInputValuesUnqueuedAttribute()
            });
            ObjectOutput.AddAttributes(new IPortAttribute[]
            {
                new PortInputValuesUnqueuedAttribute()
            });
            DoubleOutput.AddAttributes(new IPortAttribute[]
            {
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock)
            });
            Int64Output.AddAttributes(new IPortAttribute[]
            {
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock)
            });
            BoolOutput.AddAttributes(new IPortAttribute[]
            {
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock)
            });
            StringOutput.AddAttributes(new IPortAttribute[]
            {
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock)
            });
            ObjectOutput.AddAttributes(new IPortAttribute[]
            {
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock)
            });
            // Only the double input and output go into the type's port list. The Int64, bool,
            // string and object ports and the four event ports are not part of Definition and are
            // reachable only through these fields.
            var descriptors = new IPortDescriptor[]
              {
                ConstantBlockDescriptors.DoubleInput, ConstantBlockDescriptors.DoubleOutput
            };
            // agn is the only property listed; ago is added by the design-time block while agn is
            // set.
            var propertyDescriptors = new BlockPropertyDescriptor[]
                {
                    ConstantBlockDescriptors.agn
                };
            // The type is built with TriggerPortBlockType, not BlockType as in the other definitions.
            Definition = new TriggerPortBlockType(OPS.K(104342), OPS.K(23394), false, (IList<IPortDescriptor>)descriptors, (IList<BlockPropertyDescriptor>)propertyDescriptors, (IList<InterchangeableInputDescriptor>)null);
        }
    }
}
