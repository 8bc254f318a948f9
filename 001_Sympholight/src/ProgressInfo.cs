/*
 * Holds a progress value and a description text, both freely settable.
 */
namespace Sympholight
{
    internal sealed class ProgressInfo
    {
        public double Progress { get; set; }

        public string Description { get; set; }
    }
}
