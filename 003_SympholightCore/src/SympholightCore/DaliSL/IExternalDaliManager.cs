using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torverex.Base.Collections;
using Torverex.Contracts.Dali;
using Torverex.Dali;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali;
using Torverex.OldRenderEngine.Engine.Channels.Specification;


namespace SympholightCore.DaliSL
{
    /// <summary>
    /// Handles all DALI related stuff, like work on DALI Lines and DALI Devices.
    /// It also provides information about existing DALI Lines and Devices.
    /// </summary>
    public interface IExternalDaliManager
    {
        void Dispose();
        /// <summary>
        /// Gets the device class instances of every managed device of class 'device class'.
        /// </summary>
        ObservableRangeCollection<ISystemDevice> DaliDevices { get; }
        /// <summary>
        /// Toggles whether group membership is updated when devices change.
        /// </summary>
        bool DoUpdateMemberInGroups { get; set; }
        /// <summary>
        /// Toggles whether DALI groups are created automatically.
        /// </summary>
        bool DoCreateDaliGroups { get; set; }

        /// <summary>
        /// Begin and end events bracket a model rebuild, so listeners can defer work until
        /// EndDaliModelInitialize.
        /// </summary>
        event EventHandler BeginDaliModelInitialize;
        event EventHandler<GroupMemberEventArgs> DaliGroupMemberChanged;
        event EventHandler<DaliLineEventArgs> DaliLineNameChanged;
        event EventHandler<ExternalDaliManager.DaliManagerStateProgress> DaliManagerStateChanged;
        event EventHandler<DaliDeviceStateEventArgs> DeviceStateChanged;
        event EventHandler EndDaliModelInitialize;
        event PropertyChangedEventHandler PropertyChanged;

        void AddDaliDevices(ISystemDevice[] devices);
        /// <summary>
        /// Pairs with the Inc, Dec and Reset counter methods. The counter tracks devices still
        /// waiting for mass initialization, and this call acts once it reaches zero.
        /// </summary>
        void CheckWaitingForMassInitializingDeviceCounterForZero();
        void Clear();
        /// <summary>
        /// Connects DALI Line to the backend. Any messages coming from a DALI interface shall be routed to the corresponding DALI line device.
        /// </summary>
        /// <param name="daliInterface">DALI Interface to connect (will be accepted if interface is of type <see cref="IDaliInterface"/>, otherwise dropped)</param>
        void ConnectDaliInterface(IDaliInterface daliInterface);
        /// <summary>
        /// Generic bus entry point. DALI interfaces take the path described for
        /// ConnectDaliInterface.
        /// </summary>
        void ConnectInterface(IBusInterface busInterface);
        void CreateBallastsMemberOfGroups();
        /// <summary>
        /// Decrease the counter of devices waiting for mass initialization.
        /// </summary>
        void DecWaitingForMassInitializingDeviceCounter();
        /// <summary>
        /// Deletes a device at given shortAddress from DLI line.
        /// </summary>
        /// <param name="lineId">Id of the targeted DALI Line</param>
        /// <param name="protocolType">protocol type to adress the device</param>
        /// <param name="shortAddress">short address of the device to be deleted</param>
        void DeleteDeviceShortAddress(Guid lineId, DaliProtocolType protocolType, byte shortAddress);
        /// <summary>
        /// Disconnects DALI Line from the backend.
        /// </summary>
        /// <param name="daliInterface">the DALI Interface to disconnect</param>
        void DisconnectDaliInterface(IDaliInterface daliInterface);
        /// <summary>
        /// Needs the line id as well as the interface to know which line to detach.
        /// </summary>
        void DisconnectInterface(IBusInterface busInterface, Guid lineId);
        /// <summary>
        /// Executes a DALI group command without instant fading
        /// </summary>
        /// <param name="groupCommand">The command to be executed</param>
        void ExecuteGroupCommand(DaliInstantGroupCommand groupCommand);
        /// <summary>
        /// Returns a managed device that can still be matched to the live device.
        /// </summary>
        IManagedDevice GetAvailableManagedDevice(ILiveDaliDevice liveDevice);
        List<ChannelGroupSpec> GetBallastsGroups();
        ExternalDaliLine GetDaliLine(Guid id);
        /// <summary>
        /// Overload that looks up a line by its string identifier rather than its Guid.
        /// </summary>
        ExternalDaliLine GetDaliLine(string identifier);
        ExternalDaliLine[] GetDaliLines();
        int GetDaliLinesCount();
        /// <summary>
        /// Returns the ids of the devices that are members of the group.
        /// </summary>
        HashSet<Guid> GetDeviceIdsFromGroup(Guid groupId);
        /// <summary>
        /// Returns the list of all connected items
        /// </summary>
        List<ILiveDaliDevice[]> GetLineConnectedItems();
        IManagedDevice GetManagedDevice(ISystemDevice systemDevice);
        IManagedDevice GetManagedDevice(ILiveDaliDevice liveDevice);
        /// <summary>
        /// Sends complete group state command (with intensity as argument) to a single device member.
        /// </summary>
        /// <param name="groupId">Id of group</param>
        /// <param name="doIdentify">
        /// <c>true</c> to start identify (Blink simple)
        /// <c>false</c> to stop identify (Nothing)
        /// </param>
        void IdentifyGroupDevices(Guid groupId, bool doIdentify);
        /// <summary>
        /// Every increment must be balanced by DecWaitingForMassInitializingDeviceCounter or
        /// cleared by a reset; otherwise the zero check never fires.
        /// </summary>
        void IncWaitingForMassInitializingDeviceCounter();
        /// <summary>
        /// Scan and addressing operations need an online line.
        /// </summary>
        bool IsLineOnline(Guid id);
        /// <summary>
        /// Matches managed device.
        /// </summary>
        /// <param name="systemDevice">system device that will be matched.</param>
        /// <param name="liveDaliDevice">The Dali device.</param>
        /// <returns><c>True</c> if match was successful, otherwise <c>false</c>.</returns>
        bool MatchDevice(ISystemDevice systemDevice, ILiveDaliDevice liveDaliDevice);
        /// <summary>
        /// Modifies/Changes the address of a device.
        /// </summary>
        /// <param name="lineId">Id of the targeted DALI Line.</param>
        /// <param name="protocolType">protocol type to adress the device</param>
        /// <param name="oldShortAddress">short address of the device to be modifyed</param>
        /// <param name="newShortAddress">new short address of the device.</param>
        void ModifyDeviceShortAddress(Guid lineId, DaliProtocolType protocolType, byte oldShortAddress, byte newShortAddress);
        /// <summary>
        /// Play a DALI group scene
        /// </summary>
        void PlayScene(LayoutGroup editedSceneGroup, uint sceneNo);
        /// <summary>
        /// Each register call takes one action per group id. The matching Unregister call removes
        /// it and takes only the group id.
        /// </summary>
        void RegisterVirtualGroupTargetColorTemperatureChangedAction(Guid groupId, Action<Guid, ushort> actionOnTargetColorTemperatureChanged);
        void RegisterVirtualGroupTargetHueLevelChangedAction(Guid groupId, Action<Guid, double> actionOnTargetHueLevelChanged);
        void RegisterVirtualGroupTargetLightLevelChangedAction(Guid groupId, Action<Guid, double> actionOnTargetLightLevelChanged);
        void RegisterVirtualGroupTargetSaturationLevelChangedAction(Guid groupId, Action<Guid, double> actionOnTargetSaturationLevelChanged);
        void RemoveDaliDevices(ISystemDevice[] devices);
        /// <summary>
        /// Rescan the exact device
        /// </summary>
        /// <param name="lineId">Id of the targeted DALI Line.</param>
        /// <param name="protocolType">protocol type to store the group in readdressed device</param>
        /// <param name="shortAddress">short address of the device.</param>
        void RescanDevice(Guid lineId, DaliProtocolType protocolType, byte shortAddress);
        /// <summary>
        /// Resets the waitingForMassInitializingDeviceCounter.
        /// </summary>
        void ResetWaitingForMassInitializingDeviceCounter();
        /// <summary>
        /// Causes a reset and re-creation of group device lists based on the current configuration
        /// </summary>
        void ResynchronizeGroups();
        /// <summary>
        /// Starts the addressing of unaddressed and addressed devices.
        /// </summary>
        /// <param name="lineId">The id of the DALI Line.</param>
        /// <exception cref="ArgumentException">Will be thrown if the line Id is unkown.</exception>
        /// <exception cref="InvalidOperationException">Will be thrown if the line is offline or busy.</exception>
        void StartAddressAllAtDaliLine(Guid lineId);
        /// <summary>
        /// Starts the addressing of unaddressed devices.
        /// </summary>
        /// <param name="id">The id of the DALI Line.</param>
        /// <exception cref="ArgumentException">Will be thrown if the line Id is unkown.</exception>
        /// <exception cref="InvalidOperationException">Will be thrown if the line is offline or busy.</exception>
        void StartAddressUnaddressedAtDaliLine(Guid id);
        /// <summary>
        /// Start a DALI LedLine ProofOfConcept preview scene
        /// </summary>
        /// <param name="devices">Devices to preview.</param>
        /// <param name="sceneNo">Preview scene number.</param>
        void StartPreviewOfflineScene(IReadOnlyCollection<IDeviceFunction> devices, int sceneNo);
        /// <summary>
        /// Starts the scan.
        /// </summary>
        /// <param name="id">The id of the DALI Line.</param>
        /// <exception cref="ArgumentException">Will be thrown if the line Id is unkown.</exception>
        /// <exception cref="InvalidOperationException">Will be thrown if the line is offline or busy.</exception>
        void StartScanAndDeleteMultipleAddressedAtDaliLine(Guid id);
        /// <summary>
        /// Starts the scan.
        /// </summary>
        /// <param name="id">The id of the DALI Line.</param>
        /// <exception cref="ArgumentException">Will be thrown if the line Id is unkown.</exception>
        /// <exception cref="InvalidOperationException">Will be thrown if the line is offline or busy.</exception>
        void StartScanAtDaliLine(Guid id);
        /// <summary>
        /// Stops the LedLine ProofOfConcept preview
        /// </summary>
        void StopOfflinePreview();
        /// <summary>
        /// Stops the scan or addressing at DALI Line.
        /// </summary>
        /// <param name="id">The id of the DALI Line.</param>
        /// <exception cref="ArgumentException">Will be thrown if the line Id is unkown.</exception>
        void StopScanOrAddressingAtDaliLine(Guid id);
        /// <summary>
        /// Tests group execution.
        /// </summary>
        /// <param name="groupID">The group id.</param>
        void TestExecuteGroupCommand(Guid groupID, DaliInstantGroupCommand.GroupCommandType cmdType);
        /// <summary>
        /// Unmatches device.
        /// </summary>
        /// <param name="device">System device that will be unmatched.</param>
        /// <returns><c>True</c> if un-match was successful, otherwise <c>false</c>.</returns>
        bool UnMatchDevice(ISystemDevice device);
        void UnregisterVirtualGroupTargetColorTemperatureChangedAction(Guid groupId);
        void UnregisterVirtualGroupTargetHueLevelChangedAction(Guid groupId);
        void UnregisterVirtualGroupTargetLightLevelChangedAction(Guid groupId);
        void UnregisterVirtualGroupTargetSaturationLevelChangedAction(Guid groupId);
        void UpdateLineDisplayName(Guid lineId, string name);
        /// <summary>
        /// Tells whether a system device type is handled by this manager.
        /// </summary>
        bool IsDaliDeviceType(ISystemDeviceType deviceType);
        /// <summary>
        /// Returns whether the configuration was applied to the device at that short address on the
        /// line.
        /// </summary>
        bool AssignLineDeviceConfiguration(Guid lineId, byte shortAddress, IDaliDeviceConfiguration configuration);
    }
}
