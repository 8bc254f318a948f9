/*
 * A bindable column descriptor that holds a title and a visibility flag. Each setter raises
 * PropertyChanged on every assignment, even when the value is unchanged.
 */
namespace Sympholight.Rdm.ViewModel
{
    public class ColumnViewModel : ViewModelBase
    {
        private string _title;
        private bool _isVisible;

        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
                this.OnPropertyChanged(nameof(Title));
            }
        }

        public bool IsVisible
        {
            get
            {
                return this._isVisible;
            }
            set
            {
                this._isVisible = value;
                this.OnPropertyChanged(nameof(IsVisible));
            }
        }
    }
}
