/*
 * The two chart styles: step or linear.
 */
namespace Sympholight.Timeline.View
{
    public enum ChartTypes
    {
        Step,
        Linear,
    }
}
