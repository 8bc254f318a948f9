/*
 * Collects the StreamingACN bulk-add settings and turns them into a batch of new universes: first
 * universe, count, starting DMX bus, and whether the bus advances with each universe. The
 * constructor fills the bus choices from the system model and preselects the first one. On Add, a
 * background task validates the input and builds a plan of universe numbers paired with bus IDs.
 * Its continuation returns to the UI thread and either shows an error, or closes the dialog and
 * creates the planned universes between StartBulkUpdate and EndBulkUpdate.
 */
using ActiproSoftware.Windows.Controls.Ribbon;
using Torverex.Base.Collections;
using Torverex.Devices.Contracts;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.DistributedData;
using Torverex.Sympholight.EDmx;
using Sympholight.Common.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Sympholight.EDmx.ViewModel
{
    /// <summary>
    /// View model for the StreamingACN bulk add modal.
    /// </summary>
    public class StreamingAcnBulkAddDialogViewModel : INotifyPropertyChanged
    {
        #region Fields

        private readonly StreamingAcnUniverseRepositorySympholight streamingAcnUniverseRepository;
        private readonly StreamingAcnUniversesViewModel streamingAcnUniversesViewModel;

        private ICommand addButtonClickedCommand;
        private string errorText;
        private int count;
        private int firstUniverse;

        private readonly ObservableCollection<SympholightUniverse> availableMappings;
        private SympholightUniverse selectedMapping;
        private bool incrementMapping;

        #endregion Fields

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="StreamingAcnBulkAddDialogViewModel"/> class.
        /// </summary>
        /// <param name="streamingAcnUniverseRepository">The StreamingAcnUniverse repository.</param>
        /// <param name="systemModel">The system model.</param>
        /// <param name="streamingAcnUniversesViewModel">The streamingAcnUniversesViewModel.</param>
        /// <exception cref="ArgumentNullException">
        ///     streamingAcnUniverseRepository
        /// </exception>
        public StreamingAcnBulkAddDialogViewModel(
            StreamingAcnUniverseRepositorySympholight streamingAcnUniverseRepository,
            ISystemModel systemModel,
            StreamingAcnUniversesViewModel streamingAcnUniversesViewModel)
        {
            // Defaults: the bus mapping advances per universe, numbering starts at 1, and one
            // universe is added.
            this.incrementMapping = true;
            this.streamingAcnUniverseRepository = streamingAcnUniverseRepository ?? throw new ArgumentNullException(nameof(streamingAcnUniverseRepository));
            // Not null-checked, though AddButtonClicked reads its AvailableMappings, so a non-null
            // instance is required.
            this.streamingAcnUniversesViewModel = streamingAcnUniversesViewModel;

            this.FirstUniverse = 1;
            this.Count = 1;

            this.availableMappings = new ObservableRangeCollection<SympholightUniverse>();

            // systemModel is dereferenced without a check; only DMX busses are offered, each
            // carried as its ID and name.
            foreach (var bus in systemModel.Busses)
            {
                if (bus.Type == DmxBus.Type)
                {
                    this.AvailableMappings.Add(new SympholightUniverse(bus.ID, bus.Name));
                }
            }

            // Null when the model has no DMX bus, in which case AddButtonClicked rejects the add.
            this.SelectedMapping = this.AvailableMappings.FirstOrDefault();
        }

        #endregion Constructor

        #region Public

        #region Commands

        /// <summary>
        /// Gets the AddButtonClickedCommand.
        /// </summary>
        public ICommand AddButtonClickedCommand
        {
            get
            {
                return this.addButtonClickedCommand ??= new RelayCommand(this.AddButtonClicked);
            }
        }

        #endregion Commands

        /// <summary>
        /// Gets or sets the text of the modal error message.
        /// </summary>
        public string ErrorText
        {
            get
            {
                return this.errorText;
            }

            set
            {
                this.errorText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the first universe.
        /// </summary>
        public int FirstUniverse
        {
            get
            {
                return this.firstUniverse;
            }

            set
            {
                // Like SelectedMapping and IncrementMapping, this raises no PropertyChanged, so
                // values set from code are not pushed to the view.
                this.firstUniverse = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of universes to add.
        /// </summary>
        public int Count
        {
            get
            {
                return this.count;
            }

            set
            {
                this.count = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the available mappings.
        /// </summary>
        public ObservableCollection<SympholightUniverse> AvailableMappings
        {
            get { return this.availableMappings; }
        }

        /// <summary>
        /// Gets or sets the selected mapping.
        /// </summary>
        public SympholightUniverse SelectedMapping
        {
            get
            {
                return this.selectedMapping;
            }

            set
            {
                this.selectedMapping = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the mappings should increment between universes.
        /// </summary>
        public bool IncrementMapping
        {
            get
            {
                return this.incrementMapping;
            }

            set
            {
                this.incrementMapping = value;
            }
        }

        #endregion Public

        #region Event Handling

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc/>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Event Handling

        private void AddButtonClicked(object param)
        {
            // Filled by the background task and read only in the continuation, which starts after
            // the task has finished, so the two never use it at the same time.
            var universesToCreate = new List<(int Universe, Guid MappingId)>();
            // Set by the task when validation stops the add, and read by the continuation to skip
            // creation.
            bool cancelBulkAdd = false;

            // Validation and planning run off the UI thread, so ErrorText is also set from the
            // worker thread.
            Task.Run(() =>
            {
                // Universe numbers from 32769 upward are rejected, so 32768 is the highest number
                // that can be planned.
                const int DmxMaximumUniverse = 32768 + 1;

                // Validations
                if (this.streamingAcnUniversesViewModel.AvailableMappings.Count == 0 && this.Count > 0)
                {
                    this.ErrorText = "Please create at least one DMX bus before bulk adding Sympholight universes";
                    cancelBulkAdd = true;
                    return;
                }

                // The selected bus name must have the form "Universe-<n>"; n is where the bus
                // counter starts. A name shorter than the prefix throws inside the task, and that
                // fault cancels the bulk add and is shown as the error text.
                if (this.SelectedMapping == null || !int.TryParse(this.SelectedMapping.Name.Substring("Universe-".Length), out int firstUniverseNumber))
                {
                    this.ErrorText = "Please select a mapping, or create a new DMX bus to use for the first universe";
                    cancelBulkAdd = true;
                    return;
                }

                var additionalUniverses = 0;

                // The bound is re-evaluated on each pass, and each skipped existing number raises
                // additionalUniverses, so Count new universes are still planned. Example:
                // FirstUniverse 1, Count 3, with universe 2 already present, gives i = 1 planned,
                // 2 skipped, 3 and 4 planned.
                for (int i = this.FirstUniverse; i < this.FirstUniverse + this.Count + additionalUniverses; i++)
                {
                    // Reaching the limit aborts the whole add, even if some universes were already
                    // planned.
                    if (i >= DmxMaximumUniverse)
                    {
                        this.ErrorText = "The requested universe exceeds the maximum number of Sympholight universes for StreamingACN";
                        cancelBulkAdd = true;
                        return;
                    }

                    // Skipping existing universes
                    if (this.streamingAcnUniverseRepository.Objects.Any(a => a.UniverseId.Value == i))
                    {
                        additionalUniverses++;
                        continue;
                    }

                    // Used unchanged for every universe when IncrementMapping is false.
                    SympholightUniverse universeMapping = this.SelectedMapping;

                    if (this.IncrementMapping)
                    {
                        // True for every planned universe after the first, since the first planned
                        // i equals FirstUniverse plus the skips so far. Continuing the example
                        // with "Universe-5" selected: universe 1 maps to Universe-5, 3 to
                        // Universe-6 and 4 to Universe-7.
                        if (i > this.FirstUniverse + additionalUniverses)
                        {
                            firstUniverseNumber++;
                        }

                        // Names are matched exactly, so "Universe-06" would not match number 6
                        // even though parsing "06" gives 6.
                        universeMapping = this.AvailableMappings.FirstOrDefault(a => a.Name.Equals("Universe-" + firstUniverseNumber));
                        // When that name is missing, the search goes upward only, advancing
                        // firstUniverseNumber until a bus with that name exists. With busses
                        // Universe-5 and Universe-8, the second universe skips 6 and 7 and maps to
                        // Universe-8, and 8 becomes the base for the next increment.
                        if (universeMapping == null)
                        {
                            // Wrap this around the next available mapping
                            for (int newIndex = firstUniverseNumber; newIndex < DmxMaximumUniverse; newIndex++)
                            {
                                universeMapping = this.AvailableMappings.FirstOrDefault(a => a.Name.Equals("Universe-" + firstUniverseNumber));
                                if (universeMapping != null)
                                {
                                    break;
                                }

                                firstUniverseNumber++;
                            }

                            // No matching bus up to the limit cancels the whole add.
                            if (universeMapping == null)
                            {
                                this.ErrorText = "Please create at least one DMX bus before bulk adding Sympholight universes";
                                cancelBulkAdd = true;
                                return;
                            }
                        }
                    }

                    universesToCreate.Add((i, universeMapping.Id));
                }
            }).ContinueWith(task =>
            {
                // ContinueWith runs whether the task succeeded or failed; without a current
                // Application, the plan is dropped and nothing is created.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    if (task.IsFaulted)
                    {
                        // A fault, such as the Substring exception for a bus name shorter than the
                        // prefix, shows its innermost exception's message as the error.
                        this.ErrorText = task.Exception?.GetBaseException().Message;
                        return;
                    }

                    // The task has already set ErrorText, so the dialog stays open with that
                    // message.
                    if (cancelBulkAdd)
                    {
                        cancelBulkAdd = false;
                        return;
                    }

                    (param as RibbonWindow)?.Close();
                    // The dialog passed as the command parameter is closed first; the creations
                    // are bracketed by StartBulkUpdate and EndBulkUpdate, which must stay paired.
                    this.streamingAcnUniverseRepository.StartBulkUpdate();

                    foreach (var universe in universesToCreate)
                    {
                        // Each planned universe is created with its number, its bus ID, a null
                        // third argument and autoMapable set to true.
                        this.streamingAcnUniverseRepository.CreateUniverse(universe.Universe, universe.MappingId, null, autoMapable: true);
                    }

                    this.streamingAcnUniverseRepository.EndBulkUpdate();
                });
            });
        }
    }
}
