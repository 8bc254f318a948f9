/*
 * Code-behind for a resource dictionary of editor templates whose handlers give text, masked and
 * numeric edit boxes click-to-select behaviour and mouse-wheel stepping. A mouse down on an
 * unfocused box records it as not yet focused. The matching mouse up selects all only if the box
 * was already recorded as focused, then marks it focused, so the first click only places the caret
 * and a later click selects the text. A double click selects all at once. Entries are keyed by
 * control and pruned of unloaded elements on each mouse down.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Editors;

namespace Sympholight.PropertyEditor.ValueEditors.DefaultEditors
{
	public sealed partial class ExtendedPropertyEditors : ResourceDictionary
	{
		/// <summary>
		/// Set by every constructor, so it holds the most recently created dictionary.
		/// </summary>
		private static ExtendedPropertyEditors _instance;
		
		/// <summary>
		/// Maps an edit box to whether it already had focus: mouse down writes false for an
		/// unfocused box and mouse up writes true.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<object, bool> _hasBeenFocusedDictionary = new System.Collections.Generic.Dictionary<object, bool>();
		
		private void RemoveUnloadedEntries()
		{
			// Keys are copied first because removing from a Dictionary while enumerating its Keys
			// throws; only FrameworkElement keys that are no longer loaded are dropped.
			var keys = new System.Collections.Generic.List<object>(_hasBeenFocusedDictionary.Keys);
			foreach (var key in keys)
			{
				if (key is FrameworkElement element && !element.IsLoaded)
				{
					_hasBeenFocusedDictionary.Remove(key);
				}
			}
		}
		
		public ExtendedPropertyEditors()
		{
			_instance = this;
			InitializeComponent();
		}
		
		public static ExtendedPropertyEditors Instance
		{
			// Before any dictionary exists, this creates one, and its constructor stores itself in
			// _instance, so later calls return that same object.
			get { return _instance ?? new ExtendedPropertyEditors(); }
		}

		/// <summary>
		/// Walks up the visual tree from the clicked element to the nearest TextBox, and marks it
		/// false if it is not yet focused; an already focused box keeps its entry.
		/// </summary>
		private void ComboBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}
			RemoveUnloadedEntries();
			var dependencyObject = e.OriginalSource as DependencyObject;
			
			while (dependencyObject != null)
			{
				if (dependencyObject is System.Windows.Controls.TextBox)
				{
					break;
				}
				
				dependencyObject = System.Windows.Media.VisualTreeHelper.GetParent(dependencyObject);
			}
			if (dependencyObject is System.Windows.Controls.TextBox comboBox)
			{
				if (!comboBox.IsFocused)
				{
					_hasBeenFocusedDictionary[comboBox] = false;
				}
			}
		}
		
		private void ComboBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}
			var dependencyObject = e.OriginalSource as DependencyObject;
			
			while (dependencyObject != null)
			{
				if (dependencyObject is System.Windows.Controls.TextBox)
				{
					break;
				}
				
				dependencyObject = System.Windows.Media.VisualTreeHelper.GetParent(dependencyObject);
			}
			if (dependencyObject is System.Windows.Controls.TextBox comboBox)
			{
				// Trace: first click on an unfocused box stores false on down, so up does not
				// select and stores true; on the second click the box is focused, down leaves
				// true, and up selects all.
				if (_hasBeenFocusedDictionary.TryGetValue(comboBox, out var hasBeenFocused) && hasBeenFocused)
				{
					comboBox.SelectAll();
				}
				
				_hasBeenFocusedDictionary[comboBox] = true;
			}
		}
		
		/// <summary>
		/// Selects the whole text of the nearest enclosing TextBox regardless of the focus record.
		/// </summary>
		private void ComboBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}
			var dependencyObject = e.OriginalSource as DependencyObject;
			
			while (dependencyObject != null)
			{
				if (dependencyObject is System.Windows.Controls.TextBox)
				{
					break;
				}
				
				dependencyObject = System.Windows.Media.VisualTreeHelper.GetParent(dependencyObject);
			}
			(dependencyObject as System.Windows.Controls.TextBox)?.SelectAll();
		}
		
		/// <summary>
		/// Same as the TextBox case, but matches a MaskedTextBox or PartEditBox. An unfocused
		/// PartEditBox is also given focus here before being marked false.
		/// </summary>
		private void MaskedTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}
			RemoveUnloadedEntries();
			var dependencyObject = e.OriginalSource as DependencyObject;
			
			while (dependencyObject != null)
			{
				if (dependencyObject is MaskedTextBox || dependencyObject is PartEditBox)
				{
					break;
				}
				
				dependencyObject = System.Windows.Media.VisualTreeHelper.GetParent(dependencyObject);
			}
			if (dependencyObject is MaskedTextBox maskedDateTimeEditBox)
			{
				if (!maskedDateTimeEditBox.IsFocused)
				{
					_hasBeenFocusedDictionary[maskedDateTimeEditBox] = false;
				}
			}
			if (dependencyObject is PartEditBox partEditBox)
			{
				if (!partEditBox.IsFocused)
				{
					partEditBox.Focus();
					_hasBeenFocusedDictionary[partEditBox] = false;
				}
			}
		}
		
		/// <summary>
		/// A MaskedTextBox selects all on a later click as in the TextBox case; a PartEditBox is
		/// only marked true and never has its text selected here.
		/// </summary>
		private void MaskedTextBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}
			var dependencyObject = e.OriginalSource as DependencyObject;
			
			while (dependencyObject != null)
			{
				if (dependencyObject is MaskedTextBox || dependencyObject is PartEditBox)
				{
					break;
				}
				
				dependencyObject = System.Windows.Media.VisualTreeHelper.GetParent(dependencyObject);
			}
			if (dependencyObject is MaskedTextBox maskedDateTimeEditBox)
			{
				if (_hasBeenFocusedDictionary.TryGetValue(maskedDateTimeEditBox, out var hasBeenFocused) && hasBeenFocused)
				{
					maskedDateTimeEditBox.SelectAll();
				}
				
				_hasBeenFocusedDictionary[maskedDateTimeEditBox] = true;
			}
			if (dependencyObject is PartEditBox partEditBox)
			{
				_hasBeenFocusedDictionary[partEditBox] = true;
			}
		}
		
		/// <summary>
		/// Only a MaskedTextBox is matched, so a click inside a PartEditBox climbs past it to an
		/// enclosing MaskedTextBox, if there is one.
		/// </summary>
		private void MaskedTextBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}
			var dependencyObject = e.OriginalSource as DependencyObject;
			
			while (dependencyObject != null)
			{
				if (dependencyObject is MaskedTextBox)
				{
					break;
				}
				
				dependencyObject = System.Windows.Media.VisualTreeHelper.GetParent(dependencyObject);
			}
			(dependencyObject as MaskedTextBox)?.SelectAll();
		}
		
		/// <summary>
		/// Steps the value only when keyboard focus is on the sender or one of its visual
		/// descendants. The walk stops at a non-visual element, because VisualTreeHelper.GetParent
		/// accepts only Visual or Visual3D. A positive Delta adds StepValue and any other Delta
		/// subtracts it. Handled is set only for the three numeric box types, so the wheel does not
		/// also scroll a parent; any other sender lets the event pass on.
		/// </summary>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		private void NumericEditBox_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			var isFocused = false;
			var visual = Keyboard.FocusedElement as DependencyObject;
			while (visual != null)
			{
				if (visual == sender)
				{
					isFocused = true;
					break;
				}
				
				if (visual is System.Windows.Media.Visual || visual is System.Windows.Media.Media3D.Visual3D)
				{
					visual = System.Windows.Media.VisualTreeHelper.GetParent(visual);
					continue;
				}
				break;
			}
			if (!isFocused)
			{
				return;
			}
			if (sender is Int32EditBox editBox1)
			{
				editBox1.Value = e.Delta > 0 ? editBox1.Value + editBox1.StepValue : editBox1.Value - editBox1.StepValue;
			}
			else if (sender is Int64EditBox editBox2)
			{
				editBox2.Value = e.Delta > 0 ? editBox2.Value + editBox2.StepValue : editBox2.Value - editBox2.StepValue;
			}
			else if (sender is DoubleEditBox editBox3)
			{
				editBox3.Value = e.Delta > 0 ? editBox3.Value + editBox3.StepValue : editBox3.Value - editBox3.StepValue;
			}
			else
			{
				return;
			}
			e.Handled = true;
		}
	}
}
