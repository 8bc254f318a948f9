/*
 * Builds the luminaire level block type once, in a static constructor. It has one active outgoing
 * double port, set to reschedule the block after a pause and to leave its input values unqueued,
 * and no properties.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

/// <summary>
/// Internal block type definition for the luminaire level block.
/// </summary>
internal static partial class LuminaireLevelBlockType
{
    /// <summary>
    /// The block type instance.
    /// </summary>
    public static readonly IBlockType TypeInstance;

    static LuminaireLevelBlockType()
    {
        LevelPortDescriptor = new DoublePortDescriptor(
            SmartBlocksConstants.LevelPortID,
            ScriptNames.Level,
            PortDirection.Out,
            AllowedPortModes.Active,
            null,
            1,
            1);

        // Both attributes are attached here, before the port is placed in the array that the block
        // type below takes.
        LevelPortDescriptor.AddAttributes(new IPortAttribute[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock) });
        LevelPortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

        IPortDescriptor[] ports = new IPortDescriptor[]
        {
            LevelPortDescriptor
        };

        TypeInstance = new BlockType(
            SmartBlocksConstants.LevelBlockName,
            SmartBlocksConstants.LevelBlockDescription,
            false,
            ports,
            null,
            null);
    }
}
