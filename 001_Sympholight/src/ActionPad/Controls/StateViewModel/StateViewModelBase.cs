/*
 * Base for state dialog entries that carry a display name; the name setter raises a change event
 * only when the value differs.
 */
using Torverex.Content.Model;
using Sympholight.ActionPad.EditorLibrary.ViewModel;

namespace Sympholight.ActionPad.Controls.StateViewModel
{
    public class StateViewModelBase : ViewModelBase
    {
        public StateViewModelBase(string name)
        {
            // Writes the field directly, so no change event fires for the initial name.
            this._name = name;
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
    }
}
