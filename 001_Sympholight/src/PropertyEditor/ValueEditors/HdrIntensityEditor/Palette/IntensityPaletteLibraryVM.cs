/*
 * Keeps one shared, bindable list of view models that mirrors the items of
 * IntensityPaletteLibrary.Instance. The single instance is built on first access and fills its
 * list from the model library. Public Add and Remove change the model library and the list
 * together, and Save persists through the model library. Consumers see only the read-only Items
 * wrapper, so the list itself changes only through these methods.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Torverex.Scripting.Compatibility;

namespace Sympholight.PropertyEditor.ValueEditors.HdrIntensityEditor.Palette
{
	public class IntensityPaletteLibraryVM : DependencyObject
	{
		public ReadOnlyObservableCollection<IntensityPaletteLibraryItemVM> Items
		{
			get { return (ReadOnlyObservableCollection<IntensityPaletteLibraryItemVM>)GetValue(ItemsProperty); }
			private set { SetValue(ItemsPropertyKey, value); }
		}
		/// <summary>
		/// Registering through a key lets only this class set Items, while bindings still read it
		/// through ItemsProperty.
		/// </summary>
		private static readonly DependencyPropertyKey ItemsPropertyKey = DependencyProperty.RegisterReadOnly(
			"Items",
			typeof(ReadOnlyObservableCollection<IntensityPaletteLibraryItemVM>),
			typeof(IntensityPaletteLibraryVM),
			new FrameworkPropertyMetadata());
		public static readonly DependencyProperty ItemsProperty = ItemsPropertyKey.DependencyProperty;

		public static IntensityPaletteLibraryVM Instance
		{
			get { return _instance ?? (_instance = new IntensityPaletteLibraryVM()); }
		}

		private static IntensityPaletteLibraryVM _instance;
		private readonly ObservableCollection<IntensityPaletteLibraryItemVM> _itemCollection;

		private IntensityPaletteLibraryVM()
		{
			_itemCollection = new ObservableCollection<IntensityPaletteLibraryItemVM>();
			Items = new ReadOnlyObservableCollection<IntensityPaletteLibraryItemVM>(_itemCollection);
			SyncItems();
		}

		/// <summary>
		/// The new model goes into both the model library and the list, so the two stay in step.
		/// </summary>
		public IntensityPaletteLibraryItemVM Add(HdrIntensity intensity, bool userCreated)
		{
			IntensityPaletteLibraryItem itemModel = new IntensityPaletteLibraryItem(intensity);
			IntensityPaletteLibraryItemVM itemView = new IntensityPaletteLibraryItemVM(itemModel, userCreated);

			IntensityPaletteLibrary.Instance.Add(itemModel);
			_itemCollection.Add(itemView);

			return itemView;
		}

		public void Remove(IntensityPaletteLibraryItemVM item)
		{
			// Items not in the list are ignored, so the model library is never asked to remove
			// them.
			if (_itemCollection.Contains(item))
			{
				IntensityPaletteLibrary.Instance.Remove(item.Item);
				_itemCollection.Remove(item);
			}
		}

		public void StartRenaming(IntensityPaletteLibraryItemVM item)
		{
			item.IsEdited = true;
		}

		public void StopRenaming(IntensityPaletteLibraryItemVM item)
		{
			item.IsEdited = false;
			item.IsNew = false;

			// Removing and re-adding moves the item to the end of the list.
			_itemCollection.Remove(item);
			_itemCollection.Add(item);
		}

		public void Save()
		{
			IntensityPaletteLibrary.Instance.Save();
		}

		/// <summary>
		/// Wraps an item already in the model library without adding it there again.
		/// </summary>
		private void Add(IntensityPaletteLibraryItem itemModel)
		{
			IntensityPaletteLibraryItemVM itemView = new IntensityPaletteLibraryItemVM(itemModel, false);
			_itemCollection.Add(itemView);
		}

		private void Sync()
		{
			_itemCollection.Clear();
			SyncItems();
		}

		/// <summary>
		/// Appends without clearing, so only Sync or the constructor should call it, to avoid
		/// duplicates.
		/// </summary>
		private void SyncItems()
		{
			foreach (IntensityPaletteLibraryItem item in IntensityPaletteLibrary.Instance.Items)
				this.Add(item);
		}
	}
}
