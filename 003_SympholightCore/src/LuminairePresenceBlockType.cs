/*
 * Defines the presence block type once, in a static constructor. It has two event output ports,
 * for presence detected and presence lost, and two properties readable at design time and at
 * runtime: an enable flag and a hold time. The descriptors are created first, then the hold time
 * gets its range attribute, and only then are the ports and properties gathered into the block
 * type.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

/// <summary>
/// Internal block type definition for the luminaire presence block.
/// </summary>
internal static partial class LuminairePresenceBlockType
{
    /// <summary>
    /// The block type instance.
    /// </summary>
    public static readonly IBlockType TypeInstance;

    /// <summary>
    /// The output port raised when presence is detected.
    /// </summary>
    public static readonly EventOutPortDescriptor PresenceDetectedPortDescriptor;

    /// <summary>
    /// The output port raised when presence is lost.
    /// </summary>
    public static readonly EventOutPortDescriptor PresenceLostPortDescriptor;

    /// <summary>
    /// The property that enables the block.
    /// </summary>
    public static readonly BoolBlockPropertyDescriptor EnabledPropertyDescriptor;

    /// <summary>
    /// The property holding the hold time.
    /// </summary>
    public static readonly DoubleBlockPropertyDescriptor HoldTimePropertyDescriptor;

    static LuminairePresenceBlockType()
    {
        PresencePortDescriptor = new BoolPortDescriptor(
            SmartBlocksConstants.PresencePortID,
            ScriptNames.Presence,
            PortDirection.Out,
            AllowedPortModes.Active,
            null,
            1,
            1);

        PresenceDetectedPortDescriptor = new EventOutPortDescriptor(SmartBlocksConstants.PresenceDetectedPortID, ScriptNames.PresenceDetected, null);
        PresenceLostPortDescriptor = new EventOutPortDescriptor(SmartBlocksConstants.PresenceLostPortID, ScriptNames.PresenceLost, null);

        // Enabled uses the same constant as its identifier and its display name, defaults to true
        // and lists no data types.
        EnabledPropertyDescriptor = new BoolBlockPropertyDescriptor(
            SmartBlocksConstants.EnabledPropertyName,
            SmartBlocksConstants.EnabledPropertyName,
            true,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            SmartBlocksConstants.EnabledPropertyTooltipText,
            null,
            Array.Empty<IBlockDataType>());

        // Hold time defaults to 10, which lies inside the range set below.
        HoldTimePropertyDescriptor = new DoubleBlockPropertyDescriptor(
            SmartBlocksConstants.HoldTimePropertyIdentifier,
            SmartBlocksConstants.HoldTimePropertyName,
            10d,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            SmartBlocksConstants.HoldTimePropertyTooltipText,
            null,
            Array.Empty<IBlockDataType>());

        IPortDescriptor[] ports = new IPortDescriptor[]
        {
            PresenceDetectedPortDescriptor,
            PresenceLostPortDescriptor
        };

        // The lower bound of 0.001 and the infinite upper bound mean the hold time must be
        // strictly positive; the default of 10 meets this.
        HoldTimePropertyDescriptor.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0.001, double.PositiveInfinity) });

        BlockPropertyDescriptor[] properties = new BlockPropertyDescriptor[]
        {
            EnabledPropertyDescriptor,
            HoldTimePropertyDescriptor
        };

        // Built last because it takes the finished port and property arrays; unlike the level
        // block, this type passes properties as well as ports.
        TypeInstance = new BlockType(
            SmartBlocksConstants.PresenceBlockName,
            SmartBlocksConstants.PresenceBlockDescription,
            false,
            ports,
            properties,
            null);
    }
}
