namespace Sympholight.EDmx.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using Torverex.Base.Collections;
    using Torverex.Sympholight.EDmx;

    /// <summary>
    /// View model for the managed ArtNet devices.
    /// </summary>
    public class ArtNetDeviceViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly ArtNetDeviceRepositorySympholight deviceRepository;
        private readonly ObservableRangeCollection<ArtNetDevice> devices;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArtNetDeviceViewModel" /> class.
        /// </summary>
        public ArtNetDeviceViewModel(ArtNetDeviceRepositorySympholight deviceRepository)
        {
            this.devices = new ObservableRangeCollection<ArtNetDevice>();

            this.deviceRepository = deviceRepository ?? throw new ArgumentNullException(nameof(deviceRepository));
            // Kept until Dispose; devices appear only after the first DeviceListChanged, the list
            // starts empty.
            this.deviceRepository.DeviceListChanged += this.DeviceRepository_DeviceListChanged;
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the devices of the ArtNet repository.
        /// </summary>
        /// <value>The devices.</value>
        public ObservableRangeCollection<ArtNetDevice> Devices => this.devices;

        /// <summary>
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void DeviceRepository_DeviceListChanged(object sender, EventArgs e)
        {
            // Wrappers are rebuilt from the full repository list on every change instead of being
            // updated in place.
            var devices = new List<ArtNetDevice>(this.deviceRepository.Objects.Select(f => new ArtNetDevice(f)));
            devices.Sort((a, b) => string.Compare(a.Ip.ToString(), b.Ip.ToString(), StringComparison.OrdinalIgnoreCase));

            // The collection is bound to the UI and is replaced on the dispatcher thread. With no
            // running Application, nothing is replaced and the new wrappers stay subscribed.
            Application.Current?.Dispatcher?.Invoke(
                () =>
                {
                    foreach (var device in this.Devices)
                    {
                        // Old wrappers are disposed before replacement so they unsubscribe from
                        // their devices.
                        device.Dispose();
                    }

                    this.Devices.ReplaceRange(devices);
                });
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Only unsubscribes from the repository; wrappers still in Devices stay subscribed to
            // their devices.
            this.deviceRepository.DeviceListChanged -= this.DeviceRepository_DeviceListChanged;
        }
    }
}
