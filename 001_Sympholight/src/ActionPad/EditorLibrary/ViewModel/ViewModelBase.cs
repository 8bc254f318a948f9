/*
 * Base class that gives view models a PropertyChanged event, raised by OnPropertyChanged with the
 * given property name.
 */
using System.ComponentModel;

namespace Sympholight.ActionPad.EditorLibrary.ViewModel
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected ViewModelBase()
        {
        }

        protected void OnPropertyChanged(string info)
        {
            // Copying the handler keeps the null check and the call on the same delegate.
            PropertyChangedEventHandler handler = PropertyChanged;

            handler?.Invoke(this, new PropertyChangedEventArgs(info));
        }

    }
}
