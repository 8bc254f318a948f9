using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sympholight.Annotations;

namespace Sympholight
{
    /// <summary>
    /// Maintains a list of the most recently used filenames.
    /// </summary>
    public class LruHandling : INotifyPropertyChanged
    {
        private readonly ObservableCollection<string> _lruList;
        private ReadOnlyObservableCollection<string> _lruListProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="LruHandling"/> class.
        /// </summary>
        public LruHandling()
        {
            _lruList = new ObservableCollection<string>();
            LruList = new ReadOnlyObservableCollection<string>(_lruList);
            Initialize();
            // The settings object holds this handler, which keeps this instance alive as long as
            // the settings are.
            Properties.Settings.Default.PropertyChanged += this.SettingsOnPropertyChanged;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the LRU list.
        /// </summary>
        /// <value>
        /// The filename list.
        /// </value>
        public ReadOnlyObservableCollection<string> LruList
        {
            get => _lruListProperty;

            private set
            {
                if (Equals(value, _lruListProperty))
                {
                    return;
                }

                _lruListProperty = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Adds the given filename to the list.
        /// </summary>
        /// <param name="filename">The filename to add.</param>
        public void AddFilenameToList(string filename)
        {
            // Removes any earlier entry first so a reopened file moves to the top instead of
            // appearing twice.
            RemoveOccurrences(filename);
            _lruList.Insert(0, filename);
            // Trimming happens after the insert, so the oldest entry at the end is the one
            // dropped.
            SizeListOnSettings();
            UpdateSettings();
        }

        /// <summary>
        /// Removes the given filename from the LRU list.
        /// </summary>
        /// <param name="filename">
        /// The value to remove. This value cannot be null.
        /// </param>
        public void RemoveFilenameFromList([NotNull] string filename)
        {
            if (RemoveOccurrences(filename))
            {
                UpdateSettings();
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only a change to the size limit matters here; the list is written back only if trimming
        /// removed entries.
        /// </summary>
        private void SettingsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "LruListSize")
            {
                if (SizeListOnSettings())
                {
                    UpdateSettings();
                }
            }
        }

        /// <summary>
        /// Removes any previous occurrences of the given filename
        /// from the LRU list.
        /// </summary>
        /// <param name="filename">
        /// The filename to remove from the list.
        /// This argument cannot be null.
        /// </param>
        /// <returns>
        /// Returns true, iff any occurrences were removed.
        /// </returns>
        private bool RemoveOccurrences([NotNull] string filename)
        {
            var item = false;

            // Walks backwards so RemoveAt does not shift entries that have not been checked yet;
            // the match ignores case, so "A.lgt" and "a.lgt" count as the same file.
            for (var i = _lruList.Count - 1; i >= 0; i--)
            {
                if (!filename.Equals(_lruList[i], System.StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                _lruList.RemoveAt(i);
                item = true;
            }

            return item;
        }

        /// <summary>
        /// Reduces the LRU list to the maximum size given in the application settings.
        /// </summary>
        /// <returns>
        /// Returns true, iff any items were removed.
        /// </returns>
        private bool SizeListOnSettings()
        {
            var size = Sympholight.Properties.Settings.Default.LruListSize;

            // A negative size means no limit; a size of 0 empties the list.
            if (size < 0 || size >= _lruList.Count)
            {
                return false;
            }

            while (_lruList.Count > size)
            {
                _lruList.RemoveAt(_lruList.Count - 1);
            }

            return true;
        }

        /// <summary>
        /// Initializes the object from the application settings.
        /// </summary>
        private void Initialize()
        {
            var list = Sympholight.Properties.Settings.Default.LruList;
            _lruList.Clear();

            if (list != null)
            {
                foreach (var item in list)
                {
                    _lruList.Add(item);
                }
            }

            // Only a negative size is replaced with 10; the loaded list is not trimmed here, so it
            // may be longer than the limit until the next change.
            if (Sympholight.Properties.Settings.Default.LruListSize < 0)
            {
                Sympholight.Properties.Settings.Default.LruListSize = 10;
            }
        }

        /// <summary>
        /// Updates the application settings with the current
        /// LRU list.
        /// </summary>
        private void UpdateSettings()
        {
            var list = Sympholight.Properties.Settings.Default.LruList;

            // With no stored list and nothing to store, the setting is left null rather than
            // created empty.
            if (list == null)
            {
                if (_lruList.Count == 0)
                {
                    return;
                }

                list = new System.Collections.Specialized.StringCollection();
                Sympholight.Properties.Settings.Default.LruList = list;
            }

            // Replaces the stored entries in place so the settings hold exactly the current order.
            list.Clear();

            foreach (var filename in _lruList)
            {
                list.Add(filename);
            }

            Sympholight.Properties.Settings.Default.Save();
        }
    }
}
