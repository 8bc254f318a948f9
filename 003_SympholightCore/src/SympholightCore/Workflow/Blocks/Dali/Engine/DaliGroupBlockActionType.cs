/*
 * Actions a DALI group block can take, with explicit values 0 to 8; Ignore is 0 and the default.
 */
namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    public enum DaliGroupBlockActionType
    {
        Ignore = 0,
        DimmingCurve = 1,
        LightLevel = 2,
        ColorTemperature = 3,
        ColorHsl = 4,
        HarvestingId = 5,
        SceneNo = 6,
        FadeTime = 7,
        FadeRate = 8
    }
}
