/*
 * Keeps a read-only, WPF-bindable list of palette color view models in step with the shared
 * PaletteLibrary store. One instance is created on first use and fills its list from
 * PaletteLibrary.Instance.Items. The public Add and Remove change both the store and the list.
 * Save passes persistence to the store. Renaming sets per-item flags and moves the item to the end
 * of the list.
 */
using Sympholight.Common.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sympholight.PropertyEditor.ValueEditors.Common.Palette
{
    public class PaletteLibraryVM : DependencyObject
    {
        /// <summary>
        /// The key stays private so only this class can set Items, while outside code reads the
        /// value through the public ItemsProperty.
        /// </summary>
        static readonly DependencyPropertyKey itemsPropertyKey;
        public static readonly DependencyProperty ItemsProperty;
        static PaletteLibraryVM instance;
        readonly ObservableCollection<PaletteLibraryItemVM> _items;

        static PaletteLibraryVM()
        {
            itemsPropertyKey = DependencyProperty.RegisterReadOnly(
                nameof(Items),
                typeof(ReadOnlyObservableCollection<PaletteLibraryItemVM>),
                typeof(PaletteLibraryVM),
                new FrameworkPropertyMetadata());

            ItemsProperty = itemsPropertyKey.DependencyProperty;
        }

        private PaletteLibraryVM()
        {
            this._items = new ObservableCollection<PaletteLibraryItemVM>();
            // Bindings see every change to _items through this wrapper, but callers can only
            // change the list through this class's methods.
            this.Items = new ReadOnlyObservableCollection<PaletteLibraryItemVM>(this._items);

            this.Init();
        }

        public ReadOnlyObservableCollection<PaletteLibraryItemVM> Items
        {
            get { return (ReadOnlyObservableCollection<PaletteLibraryItemVM>)this.GetValue(ItemsProperty); }
            private set { this.SetValue(itemsPropertyKey, value); }
        }

        /// <summary>
        /// The instance is built on first access, and that is also when Init loads the stored
        /// items.
        /// </summary>
        public static PaletteLibraryVM Instance => instance ?? (instance = new PaletteLibraryVM());

        public PaletteLibraryItemVM Add(Color color, bool userCreated)
        {
            PaletteLibraryItem pli = new PaletteLibraryItem(ProPhotoHelper.FromColor(color));
            PaletteLibraryItemVM pliVM = new PaletteLibraryItemVM(pli, userCreated);

            PaletteLibrary.Instance.Add(pli);
            this._items.Add(pliVM);

            return pliVM;
        }

        public void Remove(PaletteLibraryItemVM item)
        {
            // An item that is not in the list is ignored, so the store is left unchanged.
            if (this._items.Contains(item))
            {
                PaletteLibrary.Instance.Remove(item.Item);
                this._items.Remove(item);
            }
        }

        public void StartRenaming(PaletteLibraryItemVM item)
        {
            item.IsEdited = true;
        }

        public void StopRenaming(PaletteLibraryItemVM item)
        {
            item.IsEdited = false;
            item.IsNew = false;

            // Removing and re-adding moves the renamed item to the end. For example, renaming the
            // first of three items makes it third.
            this._items.Remove(item);
            this._items.Add(item);
        }

        public void Save()
        {
            PaletteLibrary.Instance.Save();
        }

        /// <summary>
        /// Unlike the public Add, this only wraps an item that is already in the store and marks it
        /// as not user-created, so Init does not add the item to PaletteLibrary a second time.
        /// </summary>
        PaletteLibraryItemVM Add(PaletteLibraryItem item)
        {
            PaletteLibraryItemVM pliVM = new PaletteLibraryItemVM(item, false);
            this._items.Add(pliVM);

            return pliVM;
        }

        /// <summary>
        /// The list is rebuilt from the store's current contents, so view-model flags such as
        /// IsEdited are not kept.
        /// </summary>
        void Clear()
        {
            this._items.Clear();
            this.Init();
        }

        void Init()
        {
            foreach (PaletteLibraryItem pli in PaletteLibrary.Instance.Items)
            {
                this.Add(pli);
            }
        }
    }
}
