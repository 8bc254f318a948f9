/*
 * Static Focus overloads for the tree view library's edit text box, its items (with an optional
 * bring-into-view flag) and the tree view itself, plus a private overload taking any
 * FrameworkElement.
 */
using System.Windows;
using MultiSelectTreeViewLib.Controls;

namespace Sympholight.Common.MultiSelectTreeView.Controls
{
    using MultiSelectTreeView = MultiSelectTreeViewLib.Controls.MultiSelectTreeView;

    /// <summary>
    /// The MultiSelectTreeView alias above is needed because, unqualified, that name would bind to
    /// the enclosing namespace instead of the library control.
    /// </summary>
    public static class FocusHelper
    {
        public static void Focus(EditTextBox element)
        {
        }

        public static void Focus(MultiSelectTreeViewItem element, bool bringIntoView = false)
        {
        }

        public static void Focus(MultiSelectTreeView element)
        {
        }

        private static void Focus(FrameworkElement element)
        {
        }
    }
}
