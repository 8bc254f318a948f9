// Compile-only stand-in for Actipro's element extension methods: only what the authoring tool's
// callers use. The tool is compiled, never run here.
using System.Windows;

namespace ActiproSoftware.Windows.Extensions
{
    public static class VisualExtensions
    {
        /// <summary>
        /// The size the element has now: its actual width and height.
        /// </summary>
        public static Size GetCurrentSize(this FrameworkElement element)
        {
            return new Size(element.ActualWidth, element.ActualHeight);
        }
    }
}
