/*
 * Declares the BooleanComparer block definition: one boolean result port and six event ports,
 * combined in the static constructor into BlockDefinition, which BooleanComparerBlock and
 * BooleanComparerGroupType read. The descriptors come from static field initializers, which C#
 * runs before the static constructor body, so all seven exist when the definition is built.
 */
using System.Windows;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    internal static class BooleanComparerBlockSpecification
    {
        public static readonly IBlockType BlockDefinition;

        /// <summary>
        /// The only value port here. It allows exactly one connection and is the only descriptor
        /// given an attribute.
        /// </summary>
        internal static readonly BoolPortDescriptor ResultOut = new BoolPortDescriptor(
            OPS.K(117006),
            OPS.K(122697),
            PortDirection.Out,
            AllowedPortModes.Active,
            null,
            1,
            1);

        public static readonly EventOutPortDescriptor ResultChangedOut = new EventOutPortDescriptor(
            OPS.K(117025),
            OPS.K(122718));

        public static readonly EventOutPortDescriptor ResultChangedTrueOut = new EventOutPortDescriptor(
            OPS.K(117044),
            OPS.K(122739));

        public static readonly EventOutPortDescriptor ResultChangedFalseOut = new EventOutPortDescriptor(
                    OPS.K(117071),
                    OPS.K(122770));

        public static readonly EventOutPortDescriptor ResultChangedUnknownOut = new EventOutPortDescriptor(
                OPS.K(117096),
                OPS.K(122799));
		
        public static readonly EventOutPortDescriptor ResultTrueOut = new EventOutPortDescriptor(
                OPS.K(122824),
                OPS.K(122841));

        public static readonly EventOutPortDescriptor ResultFalseOut = new EventOutPortDescriptor(
                OPS.K(122860),
                OPS.K(122879));


        static BooleanComparerBlockSpecification()
        {            
            // ResultOut resumes with PushPortValue behaviour, whereas the ToneSensor value ports
            // use ScheduleBlock.
            ResultOut.AddAttributes(new[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue) });

            // BlockType receives a single boolean flag here and null for both the property list
            // and the final argument, so this block declares no properties.
            BlockDefinition = new BlockType(
                OPS.K(122900),
                OPS.K(122921),
                false,
                new IPortDescriptor[] {
                    ResultOut,
                    ResultChangedOut,
                    ResultChangedTrueOut,
                    ResultChangedFalseOut,
                    ResultChangedUnknownOut,
                    ResultTrueOut,
                    ResultFalseOut
                },
                null,
                null);
        }
    }
}
