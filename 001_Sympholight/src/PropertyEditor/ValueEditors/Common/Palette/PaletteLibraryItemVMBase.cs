using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Sympholight.PropertyEditor.ValueEditors.Common.Palette
{
    /// <summary>
    /// An entry of a palette library as the palette shows it: the item, whether it is being
    /// renamed and whether the user has just created it.
    /// </summary>
    public abstract class PaletteLibraryItemVMBase<TItem> : INotifyPropertyChanged where TItem : class
    {
        private bool isEdited;
        private bool isNew;

        protected PaletteLibraryItemVMBase(TItem item, bool userCreated)
        {
            Item = item ?? throw new ArgumentNullException(nameof(item));
            isNew = userCreated;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TItem Item { get; }

        public bool IsEdited
        {
            get => isEdited;
            set
            {
                if (isEdited == value) return;
                isEdited = value;
                OnPropertyChanged();
            }
        }

        public bool IsNew
        {
            get => isNew;
            set
            {
                if (isNew == value) return;
                isNew = value;
                OnPropertyChanged();
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
