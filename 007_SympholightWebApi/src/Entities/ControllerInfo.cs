namespace SympholightWebApi.Entities
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Net.NetworkInformation;

    using Torverex.Contracts.Devices;

    /// <summary>
    /// The controller info wrapper class.
    /// This class is needed to remove piew dependency from the web api interface
    /// </summary>
    public class ControllerInfo : IControllerInfo
    {
        /// <summary>
        /// The controller info to wrap
        /// </summary>
        private readonly IControllerInfo controllerInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerInfo"/> class.
        /// </summary>
        /// <param name="controllerInfo">
        /// The controller info to wrap
        /// </param>
        public ControllerInfo(IControllerInfo controllerInfo)
        {
            // Fails at construction so a null wrapped object is not discovered later on a property
            // read.
            this.controllerInfo = controllerInfo ?? throw new ArgumentNullException(nameof(controllerInfo));
        }

        /// <inheritdoc/>
        [ReadOnly(true)]
        public bool IsInProject => this.controllerInfo.IsInProject;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public bool IsOnline => this.controllerInfo.IsOnline;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public bool IsAvailable => this.controllerInfo.IsAvailable;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public bool? IsInBootLoader => this.controllerInfo.IsInBootLoader;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public bool IsUpdateAvailable => this.controllerInfo.IsUpdateAvailable;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public bool IsCriticalUpdateAvailable => this.controllerInfo.IsCriticalUpdateAvailable;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public IPAddress IpAddress => this.controllerInfo.IpAddress;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public IPAddress ConnectedTo => this.controllerInfo.ConnectedTo;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public PhysicalAddress MacAddress => this.controllerInfo.MacAddress;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public string LiveName => this.controllerInfo.LiveName;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public string DisplayName => this.controllerInfo.DisplayName;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public string Type => this.controllerInfo.Type;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public string Manufacturer => this.controllerInfo.Manufacturer;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public string FirmwareVersion => this.controllerInfo.FirmwareVersion;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public Guid Id => this.controllerInfo.Id;

        /// <inheritdoc/>
        [ReadOnly(true)]
        public ISensorInfo[] Sensors => this.controllerInfo.Sensors;
    }
}
