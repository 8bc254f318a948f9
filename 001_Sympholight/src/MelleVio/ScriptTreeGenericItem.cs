/*
 * A node for the script tree that holds a display name and a list of child nodes, and raises
 * PropertyChanged when the name changes so that bound views refresh. The children collection
 * reports its own adds and removes.
 */
namespace MelleVio
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using Sympholight.Annotations;

    public class ScriptTreeGenericItem : INotifyPropertyChanged
    {
        /// <summary>
        /// The collection is created once and never replaced, so bindings to Children stay valid.
        /// Only its contents change.
        /// </summary>
        private readonly ObservableCollection<ScriptTreeGenericItem> _children = new ObservableCollection<ScriptTreeGenericItem>();
        private string _displayName;

        public ScriptTreeGenericItem(string displayName)
        {
            this._displayName = displayName;
        }

        public string DisplayName
        {
            get
            {
                return this._displayName;
            }

            set
            {
                // Setting the name to the same string returns early, so no PropertyChanged event
                // fires for an unchanged name.
                if (value == this._displayName)
                {
                    return;
                }

                this._displayName = value;
                this.OnPropertyChanged(nameof(this.DisplayName));
            }
        }

        public ObservableCollection<ScriptTreeGenericItem> Children => this._children;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
