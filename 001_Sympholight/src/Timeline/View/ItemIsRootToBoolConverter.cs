using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Sympholight.Timeline.View
{
 /// <summary>
 /// Converts if a node is the root of a TreeView to an bool. This can be used 
 /// to collapse a part of the node in the root.
 /// </summary>
 [ValueConversion(typeof(TreeViewItem), typeof(bool))]
 public class ItemIsRootToBoolConverter : IValueConverter
 {
 /// <summary>
 /// True when the item's container is the TreeView itself, which means a top-level node.
 /// </summary>
 public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
 {
 TreeViewItem treeViewItem = value as TreeViewItem;

 if (treeViewItem != null)
 {
 return ItemsControl.ItemsControlFromItemContainer(treeViewItem) is TreeView;
 }

 return false;
 }

 public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
 {
 throw new NotSupportedException("ItemIsRootToGenericToBoolConverter can only be used OneWay.");
 }
 }

}
