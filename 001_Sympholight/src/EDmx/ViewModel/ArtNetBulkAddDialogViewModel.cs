namespace Sympholight.EDmx.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using ActiproSoftware.Windows.Controls.Ribbon;
    using Torverex.Base.Collections;
    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.Devices.Interfaces.Dmx.Topology;
    using Torverex.Sympholight.EDmx;
    using Sympholight.Common.Commands;

    /// <summary>
    /// Small view model for the ArtNet bulk add dialog.
    /// </summary>
    public class ArtNetBulkAddDialogViewModel : INotifyPropertyChanged
    {
        private readonly ArtNetUniverseRepositorySympholight artNetModel;
        private readonly ArtNetUniversesViewModel artNetUniversesViewModel;
        private ICommand buttonClickCommand;
        private string errorText;
        private string output;
        private int count;
        private int firstArtNetUniverse;
        private readonly ObservableCollection<SympholightUniverse> availableMappings;
        private SympholightUniverse selectedMapping;
        private bool increaseMapping = true;
        private bool increaseOutput;
        private int increaseOutputEvery;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArtNetBulkAddDialogViewModel"/> class.
        /// </summary>
        /// <param name="artNetModel">The art net model.</param>
        /// <param name="systemModel">The system model.</param>
        /// <param name="artNetUniversesViewModel">The ArtNet universes view model.</param>
        /// <exception cref="ArgumentNullException">artNetModel or artNetUniversesViewModel is null.</exception>
        public ArtNetBulkAddDialogViewModel(
            ArtNetUniverseRepositorySympholight artNetModel,
            ISystemModel systemModel,
            ArtNetUniversesViewModel artNetUniversesViewModel)
        {
            this.artNetModel = artNetModel ?? throw new ArgumentNullException(nameof(artNetModel));
            this.artNetUniversesViewModel = artNetUniversesViewModel ?? throw new ArgumentNullException(nameof(artNetUniversesViewModel));
            // Defaults give one universe starting at 1, with the output stepping every entry when
            // enabled.
            this.FirstArtNetUniverse = 1;
            this.Count = 1;
            this.IncrementOutputEvery = 1;
            this.availableMappings = new ObservableRangeCollection<SympholightUniverse>();
            // Only busses of the DMX bus type are offered as mappings.
            foreach (var bus in systemModel.Busses)
            {
                if (bus.Type != DmxBus.Type)
                {
                    continue;
                }

                this.AvailableMappings.Add(new SympholightUniverse(bus.ID, bus.Name));
            }

            this.SelectedMapping = this.AvailableMappings.FirstOrDefault();
            // The backing field is set directly, skipping the OutputText validation and change
            // notification; null if no outputs exist.
            this.output = this.AvailableOutputs.FirstOrDefault();
        }

        /// <summary>
        /// Gets the relay command to respond in the ui.
        /// </summary>
        /// <value>The relay command to respond in the ui.</value>
        public ICommand AddButtonClickedCommand =>
            this.buttonClickCommand ?? (this.buttonClickCommand = new RelayCommand(this.HandleAddButtonClicked));

        /// <summary>
        /// Gets or sets the error text.
        /// </summary>
        /// <value>The error text.</value>
        public string ErrorText
        {
            get => this.errorText;
            set
            {
                this.errorText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the first artnet universe.
        /// </summary>
        /// <value>The first artnet universe.</value>
        public int FirstArtNetUniverse
        {
            get => this.firstArtNetUniverse;
            // Setter raises no PropertyChanged; the value is read only when Add is clicked.
            set => this.firstArtNetUniverse = value;
        }

        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get => this.count;
            set
            {
                this.count = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the available mappings.
        /// </summary>
        /// <value>The available mappings.</value>
        public ObservableCollection<SympholightUniverse> AvailableMappings => this.availableMappings;

        /// <summary>
        /// Gets or sets the selected mapping.
        /// </summary>
        /// <value>The selected mapping.</value>
        public SympholightUniverse SelectedMapping
        {
            get => this.selectedMapping;
            set => this.selectedMapping = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [increase mapping].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [increase mapping]; otherwise, <c>false</c>.
        /// </value>
        public bool IncrementMapping
        {
            get => this.increaseMapping;
            set => this.increaseMapping = value;
        }

        /// <summary>
        /// Gets or sets the artnet IP of the next device in the network.
        /// </summary>
        /// <value>The output address as text.</value>
        public string OutputText
        {
            get => this.output;
            set
            {
                if (string.IsNullOrWhiteSpace(value) || value == "0.0.0.0")
                {
                    this.output = "0.0.0.0";
                }
                else if (IPAddress.TryParse(value, out _))
                {
                    this.output = value;
                }
                else
                {
                    throw new ArgumentException("IP format is not valid!");
                }

                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the available outputs.
        /// </summary>
        /// <value>The available outputs.</value>
        public ObservableCollection<string> AvailableOutputs => this.artNetUniversesViewModel.AvailableOutputs;

        /// <summary>
        /// Gets or sets a value indicating whether [increase output].
        /// </summary>
        /// <value><c>true</c> if [increase output]; otherwise, <c>false</c>.</value>
        public bool IncrementOutput
        {
            get => this.increaseOutput;
            set => this.increaseOutput = value;
        }

        /// <summary>
        /// Gets or sets the increase output every x external links.
        /// </summary>
        /// <value>The increase output every.</value>
        public int IncrementOutputEvery
        {
            get => this.increaseOutputEvery;
            set => this.increaseOutputEvery = value;
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void HandleAddButtonClicked(object obj)
        {
            // Filled on a worker thread and consumed afterwards on the dispatcher, so nothing is
            // created unless the whole loop succeeds.
            var newDevices = new List<(int universeId, Guid mapping, IPAddress output)>();
            var hasError = false;
            Task.Run(() =>
            {
                var firstArtNetUniverse = this.FirstArtNetUniverse;
                // Counts existing universes skipped so far; it widens the loop bound so Count new
                // universes are still added past any gaps.
                var currentFirstArtNetUniverse = 0;
                // Universes from 42768 on are rejected, so the highest accepted id is 42767.
                const int maxUniverses = 42768;
                var currentOutputEntry = 0;
                var increaseOutput = this.IncrementOutput;
                // An unparsable output falls back to IPAddress.Any and disables stepping, since
                // that address must not be incremented.
                if (!IPAddress.TryParse(this.output, out var currentOutput))
                {
                    currentOutput = IPAddress.Any;
                    increaseOutput = false;
                }

                if (this.artNetUniversesViewModel.AvailableMappings.Count == 0 && this.Count > 0)
                {
                    this.ErrorText = "Output mappings are missing!";
                    hasError = true;
                    return;
                }

                // The mapping name is expected as one prefix character followed by a number; that
                // number is the starting mapping id, e.g. "u5" gives 5.
                if (this.SelectedMapping == null || !int.TryParse(this.SelectedMapping.Name.Substring(1), out var universeId))
                {
                    this.ErrorText = "No output mapping found. Start HOTI console to add available mappings";
                    hasError = true;
                    return;
                }

                // Example: first 10, count 3, with 11 already present: 11 is skipped, the bound
                // rises to 14, and 10, 12, 13 are added.
                while (firstArtNetUniverse < this.FirstArtNetUniverse + this.Count + currentFirstArtNetUniverse)
                {
                    if (firstArtNetUniverse >= maxUniverses)
                    {
                        this.ErrorText = "First universe to too high. Maximum ArtNet universe is 42767.";
                        hasError = true;
                        return;
                    }

                    // Existing ids are skipped rather than duplicated.
                    if (this.artNetModel.Objects.Any(f => f.UniverseId.Value == firstArtNetUniverse))
                    {
                        currentFirstArtNetUniverse++;
                        firstArtNetUniverse++;
                        continue;
                    }

                    var mapping = this.SelectedMapping;
                    if (this.IncrementMapping)
                    {
                        // The first added universe keeps the selected mapping id; each later one
                        // steps it by one.
                        if (firstArtNetUniverse > this.FirstArtNetUniverse + currentFirstArtNetUniverse)
                        {
                            universeId++;
                        }

                        // Mappings are looked up by name "u" + id, so gaps in the mapping list are
                        // skipped by the search below.
                        mapping = this.AvailableMappings.FirstOrDefault(f => f.Name.Equals("u" + universeId));
                        if (mapping == null)
                        {
                            for (var increment = universeId; increment < maxUniverses; increment++)
                            {
                                mapping = this.AvailableMappings.FirstOrDefault(f => f.Name.Equals("u" + universeId));
                                if (mapping != null)
                                {
                                    break;
                                }

                                universeId++;
                            }

                            if (mapping == null)
                            {
                                // Running past the id range without a match aborts the whole
                                // batch.
                                this.ErrorText = "Output mappings are missing!";
                                hasError = true;
                                return;
                            }
                        }
                    }

                    if (increaseOutput)
                    {
                        // The first entry keeps the start address; after that the address steps by
                        // one every IncrementOutputEvery entries. With 2: entries 0,1 use .10, 2,3
                        // use .11. An IncrementOutputEvery of 0 throws DivideByZeroException here.
                        if (currentOutputEntry % this.IncrementOutputEvery == 0 && currentOutputEntry > 0)
                        {
                            currentOutput = IncreaseIPv4(currentOutput);
                        }

                        currentOutputEntry++;
                    }

                    newDevices.Add((firstArtNetUniverse, mapping.Id, currentOutput));
                    firstArtNetUniverse++;
                }
            }).ContinueWith(
                t => Application.Current?.Dispatcher.Invoke(() =>
                {
                    // On error the dialog stays open to show ErrorText and nothing is created.
                    if (t.IsFaulted)
                    {
                        this.ErrorText = t.Exception?.GetBaseException().Message;
                        return;
                    }

                    if (hasError)
                    {
                        hasError = false;
                        return;
                    }
                    (obj as RibbonWindow)?.Close();
                    // Creation is wrapped in a bulk update so the repository can batch its change
                    // handling for all new universes.
                    this.artNetModel.StartBulkUpdate();

                    foreach (var (universeId, mapping, output) in newDevices)
                    {
                        this.artNetModel.CreateUniverse(universeId, mapping, output, true);
                    }

                    this.artNetModel.EndBulkUpdate();
                }));
        }

        private static IPAddress IncreaseIPv4(IPAddress address)
        {
            // Bytes are reversed because address bytes are in network order while BitConverter
            // uses the machine's, little-endian on .NET Framework targets.
            var addressBytes = BitConverter.ToUInt32(address.GetAddressBytes().Reverse().ToArray(), 0);
            var addition = (uint)0x00000001;
            var result = new IPAddress(BitConverter.GetBytes(addressBytes + addition).Reverse().ToArray());
            return result;
        }
    }
}
