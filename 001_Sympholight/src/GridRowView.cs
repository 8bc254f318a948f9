/*
 * Abstract base for a grid row of byte values: a subclass refreshes its cells from a shared byte
 * list through Update and reports its first index through GetStart. OnPropertyChanged raises
 * PropertyChanged for listeners.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;

namespace Sympholight
{
    public abstract class GridRowView : DependencyObject, INotifyPropertyChanged
    {
        public abstract void Update(List<byte> values);
        public abstract int GetStart();

        protected GridRowView() { }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
