/*
 * Searches the WPF visual tree through VisualTreeHelper. It finds descendants by type and
 * optionally by Name, or the nearest ancestor of a type. The name-filtered searches go depth first
 * in child order. FindVisualChild without a name checks all direct children before descending. The
 * searches handle a null start differently: two return default, and the other two throw
 * ArgumentNullException.
 */
using System;
using System.Windows;
using System.Windows.Media;
using A;

namespace Sympholight.Common.Utils
{
    internal sealed class VisualTreeHelperExtensions
    {
        /// <summary>
        /// Depth first, in child order. Given a Grid holding a Border (with TextBox "a") and then
        /// TextBox "b", a search for "b" goes into the Border, skips "a" because of its name, and
        /// then returns "b". A null or empty name accepts the first child of the type.
        /// </summary>
        public static TChildItem FindChild<TChildItem>(DependencyObject obj, string childName) where TChildItem : DependencyObject
        {
            if (obj == null)
            {
                return default(TChildItem);
            }

            TChildItem specificChild = default(TChildItem);
            int childrenCount = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                // Only children of some other type are searched into. The first hit below one of
                // them ends the whole search.
                if (!(child is TChildItem))
                {
                    specificChild = FindChild<TChildItem>(child, childName);
                    if (specificChild != null)
                    {
                        break;
                    }
                    continue;
                }

                // A child of the right type whose name does not match is skipped along with its
                // subtree. So a StackPanel "x" inside a StackPanel "y" is not found when searching
                // for StackPanel "x".
                if (!string.IsNullOrEmpty(childName))
                {
                    FrameworkElement frameworkElement = child as FrameworkElement;
                    if (frameworkElement == null || frameworkElement.Name != childName)
                    {
                        continue;
                    }
                }

                specificChild = (TChildItem)child;
                break;
            }
            return specificChild;
        }

        /// <summary>
        /// Starts from the element's parent, so the element itself is never returned. Reaching the
        /// root without a match returns default.
        /// </summary>
        public static TParent FindParent<TParent>(DependencyObject element) where TParent : DependencyObject
        {
            if (element == null)
            {
                throw new ArgumentNullException(MF.IQ(267881));
            }

            DependencyObject parent = VisualTreeHelper.GetParent(element);
            if (parent is TParent)
            {
                return (TParent)parent;
            }
            if (parent != null)
            {
                return FindParent<TParent>(parent);
            }
            return default(TParent);
        }

        /// <summary>
        /// Looks at all direct children first, so a direct match wins over a deeper match under an
        /// earlier sibling.
        /// </summary>
        public static TChildItem FindVisualChild<TChildItem>(DependencyObject obj) where TChildItem : DependencyObject
        {
            TChildItem result = default(TChildItem);
            if (obj == null)
            {
                throw new ArgumentNullException(MF.IQ(267894));
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is TChildItem)
                {
                    result = (TChildItem)child;
                    break;
                }
            }

            // A direct child found above is kept; otherwise the first match found under the
            // children is returned.
            if (result != null)
            {
                return result;
            }
            for (int j = 0; j < VisualTreeHelper.GetChildrenCount(obj); j++)
            {
                TChildItem descendant = FindVisualChild<TChildItem>(VisualTreeHelper.GetChild(obj, j));
                if (descendant != null)
                {
                    result = descendant;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps the same search order and name rule as FindChild, including skipping the subtree
        /// of a typed child with the wrong name. A null start returns default rather than throwing.
        /// </summary>
        public static TChildItem FindVisualChild<TChildItem>(DependencyObject obj, string childName) where TChildItem : DependencyObject
        {
            TChildItem specificChild = default(TChildItem);
            if (obj == null)
            {
                return default(TChildItem);
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (!(child is TChildItem))
                {
                    specificChild = FindVisualChild<TChildItem>(child, childName);
                    if (specificChild != null)
                    {
                        break;
                    }
                    continue;
                }

                if (!string.IsNullOrEmpty(childName))
                {
                    FrameworkElement frameworkElement = child as FrameworkElement;
                    if (frameworkElement == null || frameworkElement.Name != childName)
                    {
                        continue;
                    }
                }

                specificChild = (TChildItem)child;
                break;
            }
            return specificChild;
        }
    }
}
