/*
 * Units of a DALI light sensor reading: percent, absolute or lux.
 */
namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    public enum DaliLightSensorValueType
    {
        Percent,
        Absolute,
        Lux
    }
}
