// Stand-in for Xceed's Extended WPF Toolkit: a combo box whose items are ticked on and off; the
// ticked ones are in SelectedItems.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>A combo box in which several items can be ticked.</summary>
    public class CheckComboBox : ComboBox
    {
        /// <summary>The ticked items.</summary>
        public IList SelectedItems { get; } = new ObservableCollection<object>();

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // choosing an item ticks it, or unticks it when it was ticked
            foreach (object item in e.AddedItems)
            {
                if (SelectedItems.Contains(item))
                {
                    SelectedItems.Remove(item);
                }
                else
                {
                    SelectedItems.Add(item);
                }
            }
            base.OnSelectionChanged(e);
        }
    }
}
