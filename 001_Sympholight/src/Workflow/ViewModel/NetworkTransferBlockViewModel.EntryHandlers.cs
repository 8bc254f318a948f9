using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// The half of the network transfer view model that was in no file: the entry handlers that the
    /// constructor hooks and Destroy unhooks. Added entries get the list as Parent and report their
    /// HasError; HasErrors is set while any port or group entry has an error.
    /// </summary>
    public partial class NetworkTransferBlockViewModel
    {
        private void PortEntriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (NetworkTransferItemVM entry in e.NewItems)
                {
                    entry.Parent = this.PortEntries;
                    entry.PropertyChanged += EntryOnPropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (NetworkTransferItemVM entry in e.OldItems)
                {
                    entry.PropertyChanged -= EntryOnPropertyChanged;
                    entry.Parent = null;
                }
            }
            UpdateHasErrors();
        }

        private void GroupEntriesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (NetworkTransferGroupVM entry in e.NewItems)
                {
                    entry.Parent = this.GroupEntries;
                    entry.PropertyChanged += EntryOnPropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (NetworkTransferGroupVM entry in e.OldItems)
                {
                    entry.PropertyChanged -= EntryOnPropertyChanged;
                    entry.Parent = null;
                }
            }
            UpdateHasErrors();
        }

        private void EntryOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NetworkTransferItemVM.HasError))
            {
                UpdateHasErrors();
            }
        }

        private void UpdateHasErrors()
        {
            HasErrors = PortEntries.Any(entry => entry.HasError) || GroupEntries.Any(entry => entry.HasError);
        }
    }
}
