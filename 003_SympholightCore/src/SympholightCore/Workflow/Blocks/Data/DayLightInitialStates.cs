/*
 * Initial daylight states with values 0, 1 and 3; no member has 2.
 */
namespace SympholightCore.Workflow.Blocks.Data
{
    public enum DayLightInitialStates
    {
        SetLightOff = 0,
        SetLightOn = 1,
        DoNothing = 3,
    }

}
