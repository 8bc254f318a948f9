/*
 * Shows the universe configurations held by a repository as editable rows, each mapping a universe
 * number and an optional unicast IP output to a DMX bus of the system model, chosen by name.
 * StreamingAcnUniversesViewModel owns the row collection and the list of DMX bus names offered as
 * targets. It rebuilds rows when the repository reports a list change. It refreshes bus names and
 * re-resolves every row's target when the system model is cleared or finishes an update, and it
 * patches them when a bus is created, deleted or renamed. Each
 * StreamingAcnUniverseMappingViewModel writes edits straight into its configuration, commits it
 * and marks the repository dirty, and passes configuration and credit events to the UI dispatcher
 * as property change notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Torverex.Base.Collections;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Sympholight.EDmx;

namespace Sympholight.EDmx.ViewModel
{
    /// <summary>
    /// One editable row bound to a single universe configuration. Every setter writes through to
    /// that configuration, calls Commit and sets the repository's IsDirty, so no edit is buffered
    /// in the row itself.
    /// </summary>
    public sealed class StreamingAcnUniverseMappingViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Repository that owns the configuration; it receives IsDirty on every edit and the delete
        /// request from RemoveMapping.
        /// </summary>
        private readonly StreamingAcnUniverseRepositorySympholight model;
        private readonly ISystemModel systemModel;
        private readonly StreamingAcnUniverseSympholight universeConfiguration;
        private readonly StreamingAcnUniversesViewModel streamingAcnUniversesViewModel;
        private readonly CreditManager creditManager;

        private ICommand removeMapping;
        private ICommand creditCheckBoxOnEnter;
        /// <summary>
        /// Bus name currently shown as the target, or null when unmapped. The MappedUniverse setter
        /// and SetMappingTarget keep it in step with the configuration's SympholightUniverse Guid.
        /// </summary>
        private string mappedUniverse;
        /// <summary>
        /// Last non-empty target name, saved when the target is cleared with null, so
        /// SetMappingTarget can restore it once a bus of that name exists again.
        /// </summary>
        private string oldMappedUniverse;
        /// <summary>
        /// Backing delegate for the PropertyChanged event, updated only by the compare-and-swap add
        /// and remove accessors.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;

        public StreamingAcnUniverseMappingViewModel(StreamingAcnUniverseRepositorySympholight model, ISystemModel systemModel, StreamingAcnUniverseSympholight universeConfiguration, StreamingAcnUniversesViewModel streamingAcnUniversesViewModel, CreditManager creditManager)
        {
            this.model = model ?? throw new ArgumentNullException(nameof(model));
			this.systemModel = systemModel;
            this.universeConfiguration = universeConfiguration ?? throw new ArgumentNullException(nameof(universeConfiguration));
            this.streamingAcnUniversesViewModel = streamingAcnUniversesViewModel ?? throw new ArgumentNullException(nameof(streamingAcnUniversesViewModel));
            this.creditManager = creditManager;

            // With no stored target, the row falls back to a bus named Strings.UniverseName
            // followed by the universe number; for example, number 3 looks for that prefix plus
            // "3". Going through the MappedUniverse setter stores the bus Guid, commits and marks
            // the repository dirty even during construction.
            if (MappedUniverseId == Guid.Empty)
            {
                var dmxBus = systemModel.Busses.FirstOrDefault(bus => bus.Name.Equals(Strings.UniverseName + universeConfiguration.UniverseId.Value.ToString()));
                if (dmxBus != null)
                {
                    this.MappedUniverse = dmxBus.Name;
                }
            }
            else
            {
                // A stored Guid is resolved to its bus only to fetch the display name. If GetBus
                // finds nothing, the row shows no target but the stored Guid is left as it is.
                IBus bus = systemModel.GetBus(this.MappedUniverseId);
                if (bus != null)
                {
                    this.MappedUniverse = bus.Name;
                }
            }

            // These subscriptions keep the row reachable from the configuration and credit manager
            // until Dispose removes them.
            universeConfiguration.PropertyChanged += OnMappingTargetChanged;
            this.creditManager.UsedCreditsChanged += OnCreditsChanged;
        }

        /// <summary>
        /// Commands are created on first access and cached, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand RemoveMappingCommand => removeMapping ?? (removeMapping = new Sympholight.Common.Commands.RelayCommand(RemoveMapping));

        public ICommand CreditCheckBoxOnEnter => creditCheckBoxOnEnter ?? (creditCheckBoxOnEnter = new Sympholight.Common.Commands.RelayCommand(ToggleCredit));

        /// <summary>
        /// Identifier of the configuration; the list view model matches rows to repository objects
        /// by it, and both delete paths pass it to the repository.
        /// </summary>
        public string InternalIdentifier
        {
            get { return universeConfiguration.Identifier; }
        }

        /// <summary>
        /// Reads and writes the configuration's UseCredit flag, not its HasCredit value. The setter
        /// commits only when the value actually changes, so writing the same value again doesn't
        /// mark the repository dirty.
        /// </summary>
        public bool HasCredit
        {
            get
            {
                return this.universeConfiguration.UseCredit.Value;
            }

            set
            {
                if (this.universeConfiguration.UseCredit.Value != value)
                {
                    this.universeConfiguration.UseCredit.Value = value;
                    this.universeConfiguration.Commit();
                    this.model.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// True only when credit use is requested but the configuration reports no credit:
        /// UseCredit true with HasCredit false gives true, and every other pair gives false.
        /// </summary>
        public bool IsCreditMissing
        {
            get
            {
                if (this.universeConfiguration.UseCredit.Value && !this.universeConfiguration.HasCredit)
                {
                    return true;
                }

                return false;
            }
        }

        public int UniverseNumber
        {
            get
            {
                return this.universeConfiguration.UniverseId.Value;
            }

            set
            {
                // Only values below 2^16 are stored. For example, 65535 is written and committed,
                // while 65536 is ignored without error and the old number stays.
                if (value < Math.Pow(2, 16))
                {
                    this.universeConfiguration.UniverseId.Value = value;
                    this.universeConfiguration.Commit();
                    this.model.IsDirty = true;
                }
            }
        }

        public ObservableRangeCollection<string> AvailableMappings
        {
            get
            {
                // Returns the parent's list of DMX bus names, so every row offers the same target
                // choices.
                return this.streamingAcnUniversesViewModel.AvailableMappings;
            }
        }

        public string MappedUniverse
        {
            get { return this.mappedUniverse; }

            set
            {
                // Clearing a non-empty target with null keeps the previous name in
                // oldMappedUniverse. Any other assignment leaves that saved name unchanged.
                if (!string.IsNullOrEmpty(this.mappedUniverse) && value == null)
                {
                    this.oldMappedUniverse = this.mappedUniverse;
                }

                // The name is matched exactly against the buses. A null or unknown name finds
                // nothing and clears the mapping to Guid.Empty, so mappedUniverse ends up either
                // null or the name of a bus that existed at assignment time.
                IBus mapBus = this.systemModel.Busses.FirstOrDefault(bus => bus.Name.Equals(value));
                if (mapBus == null)
                {
                    this.universeConfiguration.SympholightUniverse.Value = Guid.Empty;
                    this.mappedUniverse = null;
                }
                else
                {
                    this.universeConfiguration.SympholightUniverse.Value = mapBus.ID;
                    this.mappedUniverse = value;
                }

                // Commit and the dirty flag run on every assignment, even when the target is
                // unchanged.
                this.universeConfiguration.Commit();
                this.model.IsDirty = true;

                this.OnPropertyChanged(nameof(this.MappedUniverse));
            }
        }

        public Guid MappedUniverseId
        {
            // Guid.Empty means unmapped; the constructor uses this to choose between the
            // name-based default and a lookup by Guid.
            get { return this.universeConfiguration.SympholightUniverse.Value; }
        }

        // We need to check if streaming acn Universes are mapped to an existing universe after loading the devices.
        internal void SetMappingTarget()
        {
            // Re-resolves the target after the bus list changed, first by the current name and
            // then by the name saved in oldMappedUniverse. For example, a row cleared from "X"
            // regains "X" and that bus's Guid once a bus named "X" is loaded again.
            IBus mapBusOld = null;
            if (this.mappedUniverse != null)
            {
                mapBusOld = this.systemModel.Busses.FirstOrDefault(bus => bus.Name.Equals(this.mappedUniverse));
            }

            if (mapBusOld == null && this.oldMappedUniverse != null)
            {
                // The saved name is adopted before the lookup; if it still finds no bus, the next
                // branch resets it to null.
                this.mappedUniverse = this.oldMappedUniverse;
                mapBusOld = this.systemModel.Busses.FirstOrDefault(bus => bus.Name.Equals(this.oldMappedUniverse));
            }

            if (mapBusOld == null)
            {
                this.universeConfiguration.SympholightUniverse.Value = Guid.Empty;
                this.mappedUniverse = null;
            }
            else
            {
                // Only the Guid is refreshed here because the name already matches, so a bus
                // recreated under the same name gives the row its new ID.
                this.universeConfiguration.SympholightUniverse.Value = mapBusOld.ID;
            }

            // Commits and marks dirty unconditionally, so each pass from the parent's source
            // refresh flags the repository as changed.
            this.universeConfiguration.Commit();
            this.model.IsDirty = true;

            this.OnPropertyChanged(nameof(this.MappedUniverse));
        }

        public uint Output
        {
            // Raw unicast address as stored in the configuration. OutputText shows 0 as empty text
            // and writes 0 for blank input.
            get { return this.universeConfiguration.UnicastIp.Value; }

            set
            {
                this.universeConfiguration.UnicastIp.Value = value;
                this.universeConfiguration.Commit();
                this.model.IsDirty = true;
            }
        }

        public string OutputText
        {
            get
            {
                if (this.universeConfiguration.UnicastIp.Value != 0)
                {
                    // A nonzero value is turned back into dotted text by IPAddress, the reverse of
                    // the Address conversion used when the text was parsed.
                    return new IPAddress(this.universeConfiguration.UnicastIp.Value).ToString();
                }

                return string.Empty;
            }

            set
            {
                // Blank or whitespace-only text clears the output to 0.
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.Output = 0x00;
                    return;
                }

                if (IPAddress.TryParse(value, out IPAddress outputAddress))
                {
                    // The parsed address is stored as its integer form, taken from Address.
                    this.Output = (uint)outputAddress.Address;
                    return;
                }

                // Text that doesn't parse throws instead of storing anything, so the previous
                // address stays.
                throw new ArgumentException("No ip address");
            }
        }

        /// <summary>
        /// Handlers are added and removed with a compare-and-swap loop. The combined delegate is
        /// written only if the field still holds the value that was read; otherwise the loop
        /// retries with the newer value, so concurrent subscriptions from different threads are not
        /// lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler propertyChanged = this.propertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = propertyChanged;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, value2, comparand);
                }
                while (propertyChanged != comparand);
            }

            remove
            {
                PropertyChangedEventHandler propertyChanged = this.propertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = propertyChanged;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, value2, comparand);
                }
                while (propertyChanged != comparand);
            }
        }

        public void Dispose()
        {
            // Detaches from the configuration and credit manager; the parent calls this for rows
            // whose configuration has left the repository.
            this.universeConfiguration.PropertyChanged -= OnMappingTargetChanged;
            this.creditManager.UsedCreditsChanged -= OnCreditsChanged;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnMappingTargetChanged(object sender, PropertyChangedEventArgs args)
        {
            // Notifications are queued onto the UI dispatcher with BeginInvoke, so they run later
            // on that thread. When there is no Application instance, they are dropped.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (args.PropertyName)
                {
                    // A changed target Guid raises change notifications for both the name and the
                    // Guid properties.
                    case nameof(StreamingAcnUniverseSympholight.SympholightUniverse):
                        this.OnPropertyChanged(nameof(MappedUniverse));
                        this.OnPropertyChanged(nameof(MappedUniverseId));
                        break;
                    // Both credit-related configuration properties raise the same pair of
                    // notifications, since IsCreditMissing reads both of them.
                    case nameof(StreamingAcnUniverseSympholight.HasCredit):
                        this.OnPropertyChanged(nameof(HasCredit));
                        this.OnPropertyChanged(nameof(IsCreditMissing));
                        break;
                    case nameof(StreamingAcnUniverseSympholight.UseCredit):
                        this.OnPropertyChanged(nameof(HasCredit));
                        this.OnPropertyChanged(nameof(IsCreditMissing));
                        break;
                }
            }));
        }

        private void OnCreditsChanged(object sender, EventArgs args)
        {
            // IsCreditMissing is raised again on the UI thread each time the credit manager
            // reports a change in used credits.
            Application.Current?.Dispatcher.BeginInvoke(new Action(UpdateCreditMissing));
        }

        private void RemoveMapping(object obj)
        {
            // Deletes through the repository only; the parent drops and disposes this row when it
            // next rebuilds from the repository's objects.
            this.model.DeleteUniverse(this.universeConfiguration.Identifier);
        }

        private void ToggleCredit(object obj)
        {
            // Flips the credit request through the HasCredit setter, so commit and dirty marking
            // follow.
            this.HasCredit = !this.HasCredit;
        }

        private void UpdateCreditMissing()
        {
            this.OnPropertyChanged(nameof(IsCreditMissing));
        }
    }

    /// <summary>
    /// Owns the rows for the repository's universe configurations and the list of DMX bus names
    /// they can map to. It reacts to repository, credit and system model events to keep both up to
    /// date.
    /// </summary>
    public class StreamingAcnUniversesViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly StreamingAcnUniverseRepositorySympholight universeRepository;
        private readonly ISystemModel systemModel;
        private readonly CreditManager creditManager;

        private ICommand addUniverse;
        private ICommand bulkAddUniverse;
        private ICommand removeUniverse;
        private ICommand removeAllUniverses;
        /// <summary>
        /// Bus name captured in AttributeChanging before a DMX bus rename, then read by
        /// AttributeChanged and FoundMapping to find entries that used the old name.
        /// </summary>
        private string changedTargetName;
        private StreamingAcnUniverseMappingViewModel selectedRow;
        /// <summary>
        /// Rows are in ascending universe number order after each rebuild and are reused across
        /// rebuilds by configuration identifier.
        /// </summary>
        private readonly ObservableRangeCollection<StreamingAcnUniverseMappingViewModel> mappings;
        /// <summary>
        /// Names of the DMX-type buses in the order the system model lists them, shared by every
        /// row as target choices.
        /// </summary>
        private readonly ObservableRangeCollection<string> availableMappings;
        private PropertyChangedEventHandler propertyChanged;

        public StreamingAcnUniversesViewModel(StreamingAcnUniverseRepositorySympholight universeRepository, ISystemModel systemModel, CreditManager creditManager)
        {
            // Both collections must exist before OnMappingSourceChanged runs, since it fills one
            // and walks the other. Mappings is still empty at this point and fills only when the
            // repository raises UniverseListChanged.
            this.mappings = new ObservableRangeCollection<StreamingAcnUniverseMappingViewModel>();

            this.universeRepository = universeRepository ?? throw new ArgumentNullException(nameof(universeRepository));
            this.systemModel = systemModel ?? throw new ArgumentNullException(nameof(systemModel));
            this.creditManager = creditManager;

            this.availableMappings = new ObservableRangeCollection<string>();

            OnMappingSourceChanged();

            this.universeRepository.UniverseListChanged += OnUniverseListChanged;
            this.creditManager.UsedCreditsChanged += OnCreditsChanged;
            this.systemModel.BusCreated += SystemModelOnBusCreated;
            this.systemModel.BusDeleted += SystemModelOnBusDeleted;
            this.systemModel.AttributeChanging += SystemModelOnAttributeChanging;
            this.systemModel.AttributeChanged += SystemModelOnAttributeChanged;
            this.systemModel.UpdateEnded += OnSystemModelLoaded;
            this.systemModel.Cleared += OnSystemModelCleared;
        }

        private void OnCreditsChanged(object sender, System.EventArgs args)
        {
            // Runs synchronously on the UI thread and raises a change for Mappings through the
            // parameterless overload.
            Application.Current?.Dispatcher.Invoke(OnPropertyChanged);
        }

        /// <summary>
        /// The remove commands are enabled only while the repository holds at least one universe.
        /// </summary>
        public ICommand RemoveAllUniversesClickedCommand => removeAllUniverses ?? (removeAllUniverses = new Sympholight.Common.Commands.RelayCommand(RemoveAllUniverses, obj => this.universeRepository.Objects.Count > 0));

        public ICommand RemoveUniverseClickedCommand => removeUniverse ?? (removeUniverse = new Sympholight.Common.Commands.RelayCommand(RemoveUniverse, obj => this.universeRepository.Objects.Count > 0));

        public ICommand AddUniverseClickedCommand => addUniverse ?? (addUniverse = new Sympholight.Common.Commands.RelayCommand(AddUniverse));

        public ICommand BulkAddUniverseClickedCommand => bulkAddUniverse ?? (bulkAddUniverse = new Sympholight.Common.Commands.RelayCommand(BulkAddUniverse));

        private void OnSystemModelCleared(object sender, System.EventArgs args)
        {
            OnMappingSourceChanged();
        }

        private void OnSystemModelLoaded(object sender, Torverex.Contracts.Internal.Common.ValueEventArgs<Torverex.Devices.Contracts.Internal.Configuration.Enums.UpdateCallerType> args)
        {
            OnMappingSourceChanged();
        }

        private void SystemModelOnBusCreated(object sender, BusEventArgs args)
        {
            // Only DMX buses become targets, and each new one is appended to the end of the list.
            if (args.Bus.Type == DmxBus.Type)
            {
                this.AvailableMappings.Add(args.Bus.Name);
            }
        }

        private void SystemModelOnBusDeleted(object sender, BusEventArgs args)
        {
            // Only the first entry with the deleted name is removed, and the loop ends right after
            // the removal. Rows mapped to that name are not changed here.
            foreach (string availableMapping in this.AvailableMappings)
            {
                if (availableMapping == args.Bus.Name)
                {
                    this.AvailableMappings.Remove(availableMapping);
                    return;
                }
            }
        }

        private void SystemModelOnAttributeChanging(object sender, AttributeEventArgs args)
        {
            if (args.Attribute.Descriptor == Torverex.Devices.Configuration.Bus.NameAttribute && args.Attribute.Owner.Type == DmxBus.Type)
            {
                // Raised before the change, so TextValue still holds the old name; this relies on
                // AttributeChanging coming before AttributeChanged for the same rename.
                this.changedTargetName = args.Attribute.TextValue;
            }
        }

        private void SystemModelOnAttributeChanged(object sender, AttributeEventArgs args)
        {
            if (args.Attribute.Descriptor == Torverex.Devices.Configuration.Bus.NameAttribute && args.Attribute.Owner.Type == DmxBus.Type)
            {
                // Rows that point at the old name are copied into a list first, because setting
                // MappedUniverse below changes the very value FoundMapping compares.
                var changedMappings = new List<StreamingAcnUniverseMappingViewModel>(this.Mappings.Where(FoundMapping));

                for (int i = 0; i < AvailableMappings.Count; ++i)
                {
                    // The name list entry is replaced in place and keeps its position. The
                    // comparison ignores case, so "dmx 1" matches "DMX 1".
                    if (string.Equals(AvailableMappings[i], this.changedTargetName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        AvailableMappings[i] = args.Attribute.TextValue;
                        break;
                    }
                }

                foreach (var mapping in changedMappings)
                {
                    // The setter looks the new name up among the buses; if no bus carries it yet,
                    // the row is cleared to Guid.Empty instead.
                    mapping.MappedUniverse = args.Attribute.TextValue;
                }
            }
        }

        /// <summary>
        /// Holds the row the view selects, for use by RemoveUniverse; the setter raises no change
        /// notification.
        /// </summary>
        public StreamingAcnUniverseMappingViewModel SelectedRow
        {
            get
            {
                return this.selectedRow;
            }

            set
            {
                this.selectedRow = value;
            }
        }

        public ObservableRangeCollection<StreamingAcnUniverseMappingViewModel> Mappings
        {
            get { return this.mappings; }
        }

        public ObservableRangeCollection<string> AvailableMappings
        {
            get
            {
                return this.availableMappings;
            }
        }

        public string CreditsSummary
        {
            get
            {
                // When credits are short, the total is shown as existing plus needed: 10 existing
                // and 3 needed give "Using 10/13 credits" plus the need line. Otherwise the second
                // number is CreditsInUse.
                if (this.creditManager.AdditionalCreditsNeeded > 0)
                {
                    return string.Format("Using {0}/{1} credits\nNeed {2} additional credits to apply configuration", this.creditManager.ExistingCredits, this.creditManager.ExistingCredits + this.creditManager.AdditionalCreditsNeeded, this.creditManager.AdditionalCreditsNeeded);
                }

                return string.Format("Using {0}/{1} credits", this.creditManager.ExistingCredits, this.creditManager.CreditsInUse);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap accessors as the row class.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler propertyChanged = this.propertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = propertyChanged;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, value2, comparand);
                }
                while (propertyChanged != comparand);
            }

            remove
            {
                PropertyChangedEventHandler propertyChanged = this.propertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = propertyChanged;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, value2, comparand);
                }
                while (propertyChanged != comparand);
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            // Detaches every subscription made in the constructor.
            this.universeRepository.UniverseListChanged -= OnUniverseListChanged;
            this.creditManager.UsedCreditsChanged -= OnCreditsChanged;
            this.systemModel.BusCreated -= SystemModelOnBusCreated;
            this.systemModel.BusDeleted -= SystemModelOnBusDeleted;
            this.systemModel.AttributeChanging -= SystemModelOnAttributeChanging;
            this.systemModel.AttributeChanged -= SystemModelOnAttributeChanged;
            this.systemModel.UpdateEnded -= OnSystemModelLoaded;
            this.systemModel.Cleared -= OnSystemModelCleared;
        }

        private void OnMappingSourceChanged()
        {
            // Rebuilds the DMX bus name list in one ReplaceRange call, then lets every row
            // re-resolve its target against the new bus set. This runs at construction, when the
            // system model is cleared and when an update ends.
            var newMappedUniverse = new List<string>();

            foreach (var bus in this.systemModel.Busses)
            {
                if (bus.Type == DmxBus.Type)
                {
                    newMappedUniverse.Add(bus.Name);
                }
            }

            this.AvailableMappings.ReplaceRange(newMappedUniverse);

            foreach (var mapping in this.Mappings)
            {
                mapping.SetMappingTarget();
            }
        }

        private void OnUniverseListChanged(object sender, EventArgs args)
        {
            // Invoke blocks the raising thread until the rows are rebuilt on the UI thread.
            Application.Current?.Dispatcher.Invoke(RefreshMappings);
        }

        private void RefreshMappings()
        {
            var newMappings = new List<StreamingAcnUniverseMappingViewModel>();

            foreach (var universe in this.universeRepository.Objects)
            {
                // Existing rows are reused by identifier, so their state and subscriptions
                // survive; only new configurations get a new row.
                var existingMapping = this.Mappings.FirstOrDefault(map => (map.InternalIdentifier == universe.Identifier));

                if (existingMapping != null)
                {
                    newMappings.Add(existingMapping);
                }
                else
                {
                    newMappings.Add(new StreamingAcnUniverseMappingViewModel(this.universeRepository, this.systemModel, universe, this, this.creditManager));
                }
            }

            // Rows whose configuration is gone are disposed to drop their event subscriptions. For
            // example, rows for A and B with repository objects B and C keep B, create C and
            // dispose A.
            foreach (var removed in this.Mappings.Except(newMappings))
            {
                removed.Dispose();
            }

            // Sort ascending
            newMappings.Sort((a, b) => a.UniverseNumber - b.UniverseNumber);

            // After sorting by universe number, the whole list replaces the collection in one
            // range operation.
            this.Mappings.ReplaceRange(newMappings);
        }

        private void RemoveAllUniverses(object obj)
        {
            // Only an OK answer in the confirmation box resets the repository; Cancel leaves
            // everything untouched.
            if (MessageBoxThemed.MessageBox.Show(Strings.DeleteAllStreamingAcnMappings, Strings.DeleteAllStreamingAcnMappingsCaption, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                this.universeRepository.Reset();
            }
        }

        private void RemoveUniverse(object obj)
        {
            // Does nothing when no row is selected.
            if (SelectedRow != null)
            {
                this.universeRepository.DeleteUniverse(SelectedRow.InternalIdentifier);
            }
        }

        private void AddUniverse(object obj)
        {
			// The new universe takes the number that GetNextFreeUniverseNumber returns.
			this.universeRepository.CreateUniverse(this.universeRepository.GetNextFreeUniverseNumber());
        }

        private void BulkAddUniverse(object obj)
        {
            // The dialog receives this view model and is shown modally, owned by the main window,
            // so the call returns only after the dialog closes.
            Window window = new EDmx.View.StreamingAcnBulkAddDialog(this);
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
        }

        private void OnPropertyChanged()
        {
            OnPropertyChanged(nameof(Mappings));
        }

        private bool FoundMapping(StreamingAcnUniverseMappingViewModel mapping)
        {
            // Matches a row's target name against the old name captured before a rename, ignoring
            // case under the current culture.
            return string.Equals(mapping.MappedUniverse, this.changedTargetName, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
