using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Sympholight.Rdm.ViewModel
{
    /// <summary>
    /// Raises PropertyChanged on the UI thread, posted through the application dispatcher.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            // Handlers run later, not before this returns. Without an Application, for example in
            // a test host, the event is never raised.
            Application.Current?.Dispatcher?.InvokeAsync(() => { PropertyChanged?.Invoke(this, args); });
        }

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }
}
