using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Sympholight.Timeline.View
{
 /// <summary>
 /// Converts the level of a node to an double. This can be used 
 /// to indent the nodes in the tree.
 /// </summary>
 [ValueConversion(typeof(TreeViewItem), typeof(double))]
 public class ItemLevelToDoubleConverter : IValueConverter
 {
 /// <summary>
 /// Indent per tree level in device independent units. Depth 3 gives 60.
 /// </summary>
 private double _scale = 20.0;

 public double Scale { get { return _scale; } set { _scale = value; } }

 public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
 {
 TreeViewItem treeViewItem = value as TreeViewItem;

 if (treeViewItem != null)
 {
 int depth = 0;

 // Counts TreeViewItem ancestors up to the owning TreeView, so a top-level item gets 0.
 for (DependencyObject obj = VisualTreeHelper.GetParent(treeViewItem);
 obj != null && !(obj is TreeView);
 obj = VisualTreeHelper.GetParent(obj))
 {
 if (obj is TreeViewItem)
 depth++;
 }
 return depth * Scale;
 }

 return 0.0;
 }

 public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
 {
 throw new NotSupportedException("ItemLevelToGenericToStringConverter can only be used OneWay.");
 }
 }

}
