using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

/// <summary>
/// Internal block type definition for DALI Luminaire Execute block.
/// </summary>
internal static partial class ExecuteLuminaireBlockType
{
    /// <summary>
    /// The block type instance.
    /// </summary>
    public static readonly IBlockType TypeInstance;

    /// <summary>
    /// The output port called "Run".
    /// </summary>
    public static readonly EventOutPortDescriptor RunPortDescriptor;

    /// <summary>
    /// The output port called "Brightness".
    /// </summary>
    public static readonly EventOutPortDescriptor BrightnessPortDescriptor;

    /// <summary>
    /// The output port called "ColorTemp".
    /// </summary>
    public static readonly EventOutPortDescriptor ColorTempPortDescriptor;

    /// <summary>
    /// The output port called "Miredmode".
    /// </summary>
    public static readonly EventOutPortDescriptor MiredModePortDescriptor;

    /// <summary>
    /// The output port for the default color.
    /// </summary>
    public static readonly EventOutPortDescriptor DefaultColorPortDescriptor;

    /// <summary>
    /// The output port for the status.
    /// </summary>
    public static readonly EventOutPortDescriptor StatusPortDescriptor;

    static ExecuteLuminaireBlockType()
    {
        // The reachable port is an active boolean output with the bounds 1 and 1. It is created
        // before the event ports because the attribute call below and the port array both refer to
        // it.
        ReachableDataPortDescriptor = new BoolPortDescriptor(
            SmartBlocksConstants.ReachablePortID,
            ScriptNames.InLuminairesReachable,
            PortDirection.Out,
            AllowedPortModes.Active,
            null,
            1,
            1);

        RunPortDescriptor = new EventOutPortDescriptor(SmartBlocksConstants.RunPortID, ScriptNames.Run, null);
        BrightnessPortDescriptor = new EventOutPortDescriptor(SmartBlocksConstants.BrightnessPortName, ScriptNames.Brightness, null);
        ColorTempPortDescriptor = new EventOutPortDescriptor(SmartBlocksConstants.ColorTempPortName, ScriptNames.ColTemp, null);
        MiredModePortDescriptor = new EventOutPortDescriptor(SmartBlocksConstants.MiredModePortName, ScriptNames.MiredMode, null);
        DefaultColorPortDescriptor = new EventOutPortDescriptor(SmartBlocksConstants.DefaultColorPortName, ScriptNames.DefaultColor, null);
        StatusPortDescriptor = new EventOutPortDescriptor(SmartBlocksConstants.StatusPortName, ScriptNames.Status, null);

        // After a pause, the current reachable value is pushed again, so downstream blocks see the
        // state without waiting for a change.
        ReachableDataPortDescriptor.AddAttributes(new IPortAttribute[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue) });

        // This array fixes the order of the ports on the block type, with the reachable data port
        // first and the six event outputs after it.
        IPortDescriptor[] ports = new IPortDescriptor[]
        {
            ReachableDataPortDescriptor,
            RunPortDescriptor,
            BrightnessPortDescriptor,
            ColorTempPortDescriptor,
            MiredModePortDescriptor,
            DefaultColorPortDescriptor,
            StatusPortDescriptor
        };

        // The block type has no properties, so null is passed in that position. Design-time blocks
        // and factories share this single instance.
        TypeInstance = new BlockType(
            SmartBlocksConstants.BlockName,
            SmartBlocksConstants.BlockDescription,
            false,
            ports,
            null,
            null);
    }
}
