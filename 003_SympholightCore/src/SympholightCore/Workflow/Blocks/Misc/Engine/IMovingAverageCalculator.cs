/*
 * Moving-average calculator fed one value at a time, with an optional nullable default.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
    public interface IMovingAverageCalculator
    {
        double GetMovingAverage();
        void AddInputValue(double inputValue);
        void SetDefaultValue(double? defaultValue);
    }
}
