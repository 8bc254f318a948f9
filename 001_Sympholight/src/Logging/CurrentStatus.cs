using System.ComponentModel;

namespace Sympholight.Logging
{
    /// <summary>
    /// Stores the current version of the status text of the main window and displays it.
    /// </summary>
    public sealed class CurrentStatus : INotifyPropertyChanged
    {
        private string _text = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value ?? string.Empty;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
                }
            }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
