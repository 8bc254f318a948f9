/*
 * Keeps the ArtNet universe grid in step with three sources: the universe repository, the device
 * repository and the system model's DMX busses. The constructor subscribes to their events, and
 * Dispose detaches the same handlers, so an instance keeps receiving events until it is disposed.
 * Repository events are marshalled to the WPF dispatcher. A universe-list change rebuilds Mappings
 * by reusing or creating one row per repository universe, and a device-list change grows the
 * sorted AvailableOutputs list. Bus events edit AvailableMappings, and AttributeChanging and
 * AttributeChanged pass a bus rename into the rows through oldMappedUniverse. Commands are created
 * lazily and call into the universe repository.
 */
using Torverex.Base.Collections;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.DistributedData;
using Torverex.Sympholight.EDmx;
using Sympholight.Common.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Sympholight.EDmx.ViewModel
{
    /// <summary>
    /// View model for the ArtNetUniverses view.
    /// </summary>
    public class ArtNetUniversesViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Fields

        private readonly ArtNetUniverseRepositorySympholight universeRepository;
        private readonly ArtNetDeviceRepositorySympholight deviceRepository;
        private readonly ISystemModel systemModel;
        private readonly CreditManager creditManager;

        private ICommand removeAllUniversesClickedCommand;
        private ICommand removeUniverseClickedCommand;
        private ICommand addUniverseClickedCommand;
        private ICommand bulkAddUniverseClickedCommand;

        /// <summary>
        /// Name a DMX bus had just before a rename. It is set by SystemModel_AttributeChanging and
        /// read by SystemModel_AttributeChanged and GetMapping, and it keeps its last value between
        /// renames.
        /// </summary>
        private string oldMappedUniverse;
        private ArtNetUniverseMappingViewModel selectedRow;

        /// <summary>
        /// Rows shown in the grid. It stays empty until the first UniverseListChanged, because only
        /// StateHasChangedHandle fills it.
        /// </summary>
        private readonly ObservableRangeCollection<ArtNetUniverseMappingViewModel> mappings;
        /// <summary>
        /// Names of DMX busses offered as mapping targets: in system-model order after a full
        /// rebuild, with newly created busses appended at the end.
        /// </summary>
        private readonly ObservableRangeCollection<string> availableMappings;
        /// <summary>
        /// Output choices: the literal "None" plus the dotted IP strings of known devices.
        /// </summary>
        private readonly ObservableRangeCollection<string> availableOutputs;

        #endregion Fields

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="ArtNetUniversesViewModel"/> class.
        /// </summary>
        /// <param name="universeRepository">The ArtNetUniverse repository.</param>
        /// <param name="deviceRepository">The ArtNetDevice repository.</param>
        /// <param name="systemModel">The system model.</param>
        /// <param name="creditManager">The credit manager.</param>
        /// <exception cref="System.ArgumentNullException">
        /// universeRepository
        /// or
        /// deviceRepository
        /// or
        /// systemModel
        /// </exception>
        public ArtNetUniversesViewModel(
            ArtNetUniverseRepositorySympholight universeRepository,
            ArtNetDeviceRepositorySympholight deviceRepository,
            ISystemModel systemModel,
            CreditManager creditManager)
        {
            // Must be created before SetAvailableMappings runs below, because that method
            // enumerates Mappings to refresh each row; at this point it finds no rows.
            this.mappings = new ObservableRangeCollection<ArtNetUniverseMappingViewModel>();

            this.universeRepository = universeRepository ?? throw new ArgumentNullException(nameof(universeRepository));
            this.deviceRepository = deviceRepository ?? throw new ArgumentNullException(nameof(deviceRepository));
            this.systemModel = systemModel ?? throw new ArgumentNullException(nameof(systemModel));
            // Stored without a null check, but the subscription below dereferences it, so callers
            // must pass a non-null credit manager.
            this.creditManager = creditManager;

            // Dropdown ArtNetUniverses selection
            this.availableMappings = new ObservableRangeCollection<string>();
            this.SetAvailableMappings();

            // Dropdown ArtNet output devices selection
            this.availableOutputs = new ObservableRangeCollection<string>()
            {
                "None",
            };

            // Each subscription here is matched by an unsubscription in Dispose; adding a handler
            // in one place without the other leaves it attached to the publisher.
            this.deviceRepository.DeviceListChanged += this.DeviceRepository_DeviceListChanged;
            this.universeRepository.UniverseListChanged += this.UniverseRepository_UniverseListChanged;
            this.creditManager.UsedCreditsChanged += this.CreditManager_UsedCreditsChanged;

            this.systemModel.BusCreated += this.SystemModel_BusCreated;
            this.systemModel.BusDeleted += this.SystemModel_BusDeleted;
            this.systemModel.AttributeChanging += this.SystemModel_AttributeChanging;
            this.systemModel.AttributeChanged += this.SystemModel_AttributeChanged;
            // UpdateEnded is routed to SystemModel_Loaded, which rebuilds the whole bus list once
            // a model update finishes.
            this.systemModel.UpdateEnded += this.SystemModel_Loaded;
            this.systemModel.Cleared += this.SystemModel_Cleared;
        }

        #endregion Constructor

        #region Public

        #region Commands

        /// <summary>
        /// Gets the RemoveAllUniversesClickedCommand.
        /// </summary>
        public ICommand RemoveAllUniversesClickedCommand
        {
            get
            {
                // Created on first read and cached by ??=, so bindings always get the same command
                // instance; it is enabled while the repository holds at least one universe.
                return this.removeAllUniversesClickedCommand ??= new RelayCommand(this.RemoveAllUniversesClicked, this.CanRemoveAllUniversesClicked);
            }
        }

        /// <summary>
        /// Gets the RemoveUniverseClickedCommand.
        /// </summary>
        public ICommand RemoveUniverseClickedCommand
        {
            get
            {
                // Enabled by the same universe-count check as remove-all rather than by the
                // selection, which is why RemoveUniverseClicked tests SelectedRow itself.
                return this.removeUniverseClickedCommand ??= new RelayCommand(this.RemoveUniverseClicked, this.CanRemoveUniverseClicked);
            }
        }

        /// <summary>
        /// Gets the AddUniverseClickedCommand.
        /// </summary>
        public ICommand AddUniverseClickedCommand
        {
            get
            {
                return this.addUniverseClickedCommand ??= new RelayCommand(this.AddUniverseClicked);
            }
        }

        /// <summary>
        /// Gets the BulkAddUniverseClickedCommand.
        /// </summary>
        public ICommand BulkAddUniverseClickedCommand
        {
            get
            {
                return this.bulkAddUniverseClickedCommand ??= new RelayCommand(this.BulkAddUniverseClicked);
            }
        }

        #endregion Commands

        /// <summary>
        /// Gets or sets the selected row.
        /// </summary>
        public ArtNetUniverseMappingViewModel SelectedRow
        {
            get
            {
                return this.selectedRow;
            }

            set
            {
                // Raises no PropertyChanged, so a value assigned from code is not pushed back to
                // the view.
                this.selectedRow = value;
            }
        }

        /// <summary>
        /// Gets the ObservableRangeCollection used for the mappings.
        /// </summary>
        public ObservableRangeCollection<ArtNetUniverseMappingViewModel> Mappings
        {
            get { return this.mappings; }
        }

        /// <summary>
        /// Gets the ObservableRangeCollection used for the available mappings.
        /// </summary>
        public ObservableRangeCollection<string> AvailableMappings
        {
            get { return this.availableMappings; }
        }

        /// <summary>
        /// Gets the ObservableRangeCollection used for the available outputs.
        /// </summary>
        public ObservableRangeCollection<string> AvailableOutputs
        {
            get { return this.availableOutputs; }
        }

        /// <summary>
        /// Gets the credits summary displayed in the header of the view.</summary>
        public string CreditsSummary
        {
            get
            {
                // Picks one of two formats. With ExistingCredits 10 and AdditionalCreditsNeeded 4
                // it reads "Existing: 10 / Needed: 14 / Additional: 4"; with 0 additional and
                // CreditsInUse 7 it reads "Existing: 10 / Used: 7". The view re-reads it only when
                // OnCreditsSummaryChanged raises PropertyChanged.
                if (this.creditManager.AdditionalCreditsNeeded > 0)
                {
                    return $"Credits\t\tExisting: {this.creditManager.ExistingCredits} / Needed: {this.creditManager.ExistingCredits + this.creditManager.AdditionalCreditsNeeded} / Additional: {this.creditManager.AdditionalCreditsNeeded}";
                }
                else
                {
                    return $"Credits\t\tExisting: {this.creditManager.ExistingCredits} / Used: {this.creditManager.CreditsInUse}";
                }
            }
        }

        #endregion Public

        #region Handle Events

        private void UniverseRepository_UniverseListChanged(object sender, EventArgs e)
        {
            // Invoke runs StateHasChangedHandle synchronously on the UI thread, which owns
            // Mappings; when Application.Current is null, the null-conditional skips the rebuild
            // entirely.
            System.Windows.Application.Current?.Dispatcher.Invoke(this.StateHasChangedHandle);
        }

        private void DeviceRepository_DeviceListChanged(object sender, EventArgs e)
        {
            // Seeding the set with the current outputs means entries are only ever added here,
            // never removed, and duplicate addresses collapse into one; "None" is added again so
            // it is always kept.
            System.Collections.Generic.HashSet<string> deviceIpStrings = new System.Collections.Generic.HashSet<string>(this.AvailableOutputs)
            {
                "None",
            };

            foreach (string device in this.deviceRepository.Objects.Select(i => new System.Net.IPAddress(i.UnicastIp).ToString()))
            {
                deviceIpStrings.Add(device);
            }

            var deviceIpStringList = new System.Collections.Generic.List<string>(deviceIpStrings);
            deviceIpStringList.Sort();

            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                // The replacement runs on the dispatcher because the view is bound to this
                // collection.
                this.availableOutputs.ReplaceRange(deviceIpStringList);
            });
        }

        private void CreditManager_UsedCreditsChanged(object sender, EventArgs e)
        {
            // Raises the CreditsSummary notification on the UI thread; without a current
            // Application nothing is raised.
            System.Windows.Application.Current?.Dispatcher.Invoke(this.OnCreditsSummaryChanged);
        }

        #endregion Handle Events

        #region Handle Property Changed Event Functions

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when any property is changed
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Handle Property Changed Event Functions

        /// <inheritdoc/>
        public void Dispose()
        {
            this.deviceRepository.DeviceListChanged -= this.DeviceRepository_DeviceListChanged;
            this.universeRepository.UniverseListChanged -= this.UniverseRepository_UniverseListChanged;
            this.creditManager.UsedCreditsChanged -= this.CreditManager_UsedCreditsChanged;

            this.systemModel.BusCreated -= this.SystemModel_BusCreated;
            this.systemModel.BusDeleted -= this.SystemModel_BusDeleted;
            this.systemModel.AttributeChanging -= this.SystemModel_AttributeChanging;
            this.systemModel.AttributeChanged -= this.SystemModel_AttributeChanged;
            this.systemModel.UpdateEnded -= this.SystemModel_Loaded;
            this.systemModel.Cleared -= this.SystemModel_Cleared;
        }

        #region ModelEventHandling

        /// <summary>
        /// Rebuilds the bus name list from scratch, keeping only busses whose Type equals
        /// DmxBus.Type, in the order the system model yields them. Each existing row is then
        /// refreshed so it can re-evaluate its mapping against the new list.
        /// </summary>
        private void SetAvailableMappings()
        {
            var dmxBusses = new System.Collections.Generic.List<string>();
            foreach (IBus bus in this.systemModel.Busses)
            {
                if (bus.Type == DmxBus.Type)
                {
                    dmxBusses.Add(bus.Name);
                }
            }

            this.AvailableMappings.ReplaceRange(dmxBusses);

            // Set mapping availability on mapping row items
            foreach (ArtNetUniverseMappingViewModel mapping in this.Mappings)
            {
                mapping.Refresh();
            }
        }

        private void SystemModel_Cleared(object sender, EventArgs e)
        {
            // A cleared model falls back to the full rebuild rather than incremental edits, the
            // same as the end of an update.
            this.SetAvailableMappings();
        }

        private void SystemModel_Loaded(object sender, Torverex.Contracts.Internal.Common.ValueEventArgs<Torverex.Devices.Contracts.Internal.Configuration.Enums.UpdateCallerType> e)
        {
            this.SetAvailableMappings();
        }

        private void SystemModel_BusDeleted(object sender, BusEventArgs e)
        {
            // Removes only the first entry whose text equals the deleted bus's name, whatever that
            // bus's type.
            foreach (var item in this.AvailableMappings)
            {
                if (item == e.Bus.Name)
                {
                    this.AvailableMappings.Remove(item);
                    // Required: changing the collection inside foreach would make the next
                    // MoveNext throw InvalidOperationException.
                    break;
                }
            }
        }

        private void SystemModel_BusCreated(object sender, BusEventArgs e)
        {
            if (e.Bus.Type == DmxBus.Type)
            {
                // Appended at the end rather than inserted in sorted or model order; busses of
                // other types never enter the list.
                this.AvailableMappings.Add(e.Bus.Name);
            }
        }

        private void SystemModel_AttributeChanging(object sender, AttributeEventArgs e)
        {
            // The bus name is about to change, so we need to keep track of the old mapping.
            if (e.Attribute.Descriptor == Torverex.Devices.Configuration.Bus.NameAttribute && e.Attribute.Owner.Type == DmxBus.Type)
            {
                // TextValue is read before the change is applied, so it still holds the old name;
                // SystemModel_AttributeChanged relies on this handler having run first.
                this.oldMappedUniverse = e.Attribute.TextValue;
            }
        }

        private void SystemModel_AttributeChanged(object sender, AttributeEventArgs e)
        {
            if (e.Attribute.Descriptor == Torverex.Devices.Configuration.Bus.NameAttribute && e.Attribute.Owner.Type == DmxBus.Type)
            {
                // Affected rows are collected through GetMapping before anything changes. The list
                // is materialised now because Where is lazy, and the rows' MappedUniverse values
                // are overwritten further down.
                List<ArtNetUniverseMappingViewModel> affectedUniverses = new List<ArtNetUniverseMappingViewModel>(
                    this.Mappings.Where(this.GetMapping));

                // Adjusting list of mappings
                for (int index = 0; index < this.AvailableMappings.Count; index++)
                {
                    // The old name is replaced in place at the same index, so the entry keeps its
                    // position. Renaming "Universe-3" to "Stage" turns that entry into "Stage"; if
                    // "Universe-3" is absent, the list is left unchanged but the rows below are
                    // still updated.
                    if (string.Equals(this.AvailableMappings[index], this.oldMappedUniverse, StringComparison.Ordinal))
                    {
                        this.AvailableMappings[index] = e.Attribute.TextValue;

                        // The new name of the bus is in the list of available mappings
                        break;
                    }
                }

                // Setting the correct universe mapping for all impacted universes
                foreach (ArtNetUniverseMappingViewModel universe in affectedUniverses)
                {
                    // Every row that pointed at the old name now carries the new one, so it stays
                    // mapped to the same bus after the rename.
                    universe.MappedUniverse = e.Attribute.TextValue;
                }
            }
        }

        private void RemoveAllUniversesClicked(object param)
        {
            // Asks for confirmation; any answer other than Yes leaves the repository untouched.
            var result = MessageBoxThemed.MessageBox.Show(
                "Do you really want to remove all ArtNet universes?",
                "Confirm Remove All Universes",
                MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // Mappings is not edited here; it is rebuilt only when the repository raises
                // UniverseListChanged.
                this.universeRepository.Reset();
            }
        }

        private bool CanRemoveAllUniversesClicked(object param)
        {
            return this.universeRepository.Objects.Count > 0;
        }

        private void RemoveUniverseClicked(object param)
        {
            // Needed because the command's can-execute check ignores the selection; with no row
            // selected, the click does nothing.
            if (this.SelectedRow != null)
            {
                this.universeRepository.DeleteUniverse(this.SelectedRow.InternalIdentifier);
            }
        }

        private bool CanRemoveUniverseClicked(object param)
        {
            return this.universeRepository.Objects.Count > 0;
        }

        private void AddUniverseClicked(object param)
        {
            // Adds one universe numbered by the repository's next free universe number, with
            // autoMapable set to false.
            this.universeRepository.CreateUniverse(this.universeRepository.GetNextFreeUniverseNumber(), Guid.Empty, System.Net.IPAddress.Any, autoMapable: false);
        }

        private void BulkAddUniverseClicked(object param)
        {
            // Opens the bulk-add dialog, passing this view model to it and making the main window
            // its owner; ShowDialog blocks until the dialog closes.
            var window = new EDmx.View.ArtNetBulkAddDialog(this);
            window.Owner = System.Windows.Application.Current.MainWindow;
            window.ShowDialog();
        }

        private void OnCreditsSummaryChanged()
        {
            // The notification makes the view read CreditsSummary again, which recomputes the text
            // from the credit manager.
            this.OnPropertyChanged(nameof(this.CreditsSummary));
        }

        private void StateHasChangedHandle()
        {
            // Reconciles Mappings with the repository. An existing row whose InternalIdentifier
            // equals a universe's Identifier is reused, otherwise a new row is built for that
            // universe, so existing rows keep their state across updates.
            List<ArtNetUniverseMappingViewModel> currentViewModels = new ();

            // let's add all new mappings
            foreach (var universe in this.universeRepository.Objects)
            {
                var vm = this.Mappings.FirstOrDefault(x => x.InternalIdentifier == universe.Identifier);

                if (vm != null)
                {
                    currentViewModels.Add(vm);
                }
                else
                {
                    currentViewModels.Add(new ArtNetUniverseMappingViewModel(this.universeRepository, this.systemModel, universe, this, this.creditManager));
                }
            }

            // Cleaning up removed mappings
            foreach (ArtNetUniverseMappingViewModel item in this.Mappings.Except(currentViewModels))
            {
                // Rows whose universe is no longer in the repository are disposed before the
                // collection drops them.
                item.Dispose();
            }

            // Ascending by ArtNetUniverseNumber: for numbers 5 and 2 the comparison yields 3, so
            // the row for 2 comes first.
            currentViewModels.Sort((a, b) => a.ArtNetUniverseNumber - b.ArtNetUniverseNumber);
            // A single ReplaceRange swaps the whole content instead of editing item by item.
            this.Mappings.ReplaceRange(currentViewModels);
        }

        private bool GetMapping(ArtNetUniverseMappingViewModel a)
        {
            // Ordinal, case-sensitive comparison with the name captured before the rename, so a
            // row matches only on an exact equal.
            return string.Equals(a.MappedUniverse, this.oldMappedUniverse, StringComparison.Ordinal);
        }
        #endregion ModelEventHandling
    }
}
