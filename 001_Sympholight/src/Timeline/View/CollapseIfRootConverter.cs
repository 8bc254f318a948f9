using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Sympholight.Timeline.View
{
 /// <summary>
 /// Converter to collapse a node if it is the root of a TreeView.
 /// </summary>
 [ValueConversion(typeof(TreeViewItem), typeof(Visibility))]
 public class CollapseIfRootConverter : IValueConverter
 {
 public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
 {
 TreeViewItem treeViewItem = value as TreeViewItem;

 // Top-level nodes are collapsed; anything else, null included, stays visible.
 if (treeViewItem != null && ItemsControl.ItemsControlFromItemContainer(treeViewItem) is TreeView)
 {
 //if we are a root node, we don't display it. 
 return Visibility.Collapsed;
 }
 return Visibility.Visible;
 }


 public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
 {
 throw new NotSupportedException("BodyTitleToTitleConverter can only be used OneWay.");
 }
 }

}
