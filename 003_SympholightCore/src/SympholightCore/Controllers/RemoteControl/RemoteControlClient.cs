/*
 * Sends authenticated remote commands and licence-sharing requests to one Sympholight peer over
 * ENet2. Each public request only stores a prepared message in a pending field and asks the peer
 * for a challenge. When HandleMessage delivers the challenge, SendPendingCommands hashes the
 * challenge, session id, peer id and password hash with SHA-256, stamps the result on every
 * pending message and sends them all. Responses clear the matching pending field on success,
 * request a new challenge when login is required, and on failure may retry once with a suggested
 * password before raising LoginFailed. Licence answers are checked against a hash of the same
 * inputs plus the level before the shared licensing service is updated.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using log4net;
using Torverex.Base.Protection;
using Torverex.Contracts.Internal;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;

namespace SympholightCore.Controllers.RemoteControl
{
    public sealed class RemoteControlClient : Torverex.Base.Protection.ISharedLicensingSource, Torverex.Devices.Contracts.Internal.Interfaces.RemoteControl.IRemoteControlClient
    {
        /// <summary>
        /// One SHA-256 instance is shared by all clients. Every use locks on it so that the Hash
        /// read after ComputeHash belongs to that same call and not to one from another thread.
        /// </summary>
        private static readonly HashAlgorithm hashAlgorithm;

        static RemoteControlClient()
        {
            // SHA256Managed yields 32-byte digests, which is the length the checks below expect.
            // Each digest is then split into four 8-byte Int64 values.
            hashAlgorithm = new SHA256Managed();
            hashAlgorithm.Initialize();
        }

        /// <summary>
        /// Two separate loggers are used. Licence release messages go to licenseLog, and everything
        /// else goes to log.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(ProtectedStrings.Get(1115), ProtectedStrings.Get(278671));
        private readonly ILog licenseLog = LogManager.GetLogger(ProtectedStrings.Get(1115), ProtectedStrings.Get(317834));
        /// <summary>
        /// The session id is passed to every message this client creates. It also fills bytes 16 to
        /// 31 of each token and licence hash.
        /// </summary>
        private readonly Guid sessionIdentifier;
        private readonly IUserAuthorization userAuthorization;
        private readonly LiveENet2InterfaceSympholight peer;
        private readonly Torverex.Base.Protection.ISharedLicensingService sharedLicensingService = Torverex.Base.IoC.Get<Torverex.Base.Protection.ISharedLicensingService>();
        private readonly Torverex.Base.Protection.IProtectionService protectionService = Torverex.Base.IoC.Get<Torverex.Base.Protection.IProtectionService>();
        /// <summary>
        /// Holds the default Guid until the first challenge response arrives, and is overwritten by
        /// each later one. Tokens and licence checks always use whichever challenge arrived last.
        /// </summary>
        private Guid challenge;
        /// <summary>
        /// Seeded in the constructor from the hash of an empty password, so tokens can be built
        /// before the user enters anything. SetPassword replaces it. Its length sets the size of
        /// every token buffer.
        /// </summary>
        private byte[] passwordHash;
        /// <summary>
        /// Each command field is a pending slot. A non-null value means the command has not been
        /// confirmed yet. SendPendingCommands sends every non-null slot each time it runs, until a
        /// success response sets that slot back to null. Only one command of each kind can wait at
        /// a time, so a new call replaces an unsent one.
        /// </summary>
        private ENetSympholightRestartCommand restartCommand;
        private ENetSympholightTriggerUpdateCommand triggerUpdateCommand;
        private ENetSympholightResetToDefaultsCommand resetToDefaultsCommand;
        private ENetSympholightMuteCommand muteCommand;
        private ENetSympholightUnloadShowCommand unloadShowCommand;
        private ENetSympholightSetConfiguration setConfigurationCommand;
        private ENetSympholightSetName setNameCommand;
        private ENetSympholightSetNetwork setNetworkCommand;
        private ENetSympholightShareLicenseRequest shareLicenseRequest;
        private ENetSympholightShareLicenseRefresh shareLicenseRefresh;
        private ENetSympholightShareLicenseRelease shareLicenseRelease;
        /// <summary>
        /// A password to try once, automatically, on the next login failure. OnLoginFailed clears
        /// it before using it.
        /// </summary>
        private string suggestedPassword;
        /// <summary>
        /// Set when the peer reports a failed login. It makes sure LoginSucceeded is raised only on
        /// the change from failed to succeeded, not on every successful response.
        /// </summary>
        private bool loginHasFailed;

        internal RemoteControlClient(Guid sessionIdentifier, LiveENet2InterfaceSympholight enetInterfaceSympholight, IUserAuthorization userAuthorization)
        {
            this.sessionIdentifier = sessionIdentifier;
            peer = enetInterfaceSympholight;
            this.userAuthorization = userAuthorization;
            // Hashing the empty string here means a device with no password can be driven without
            // calling SetPassword.
            passwordHash = this.userAuthorization.GetPasswordHash(string.Empty);
        }

        public string Name
        {
            get
            {
                // The null-conditional operator gives null instead of throwing when there is no
                // peer.
                return ((Torverex.Devices.DeviceManagement.LiveDevice)Peer)?.Name;
            }
        }

        public Guid? Identifier
        {
            get
            {
                // Nullable for the same reason as Name. Elsewhere the code casts Peer directly and
                // reads Identifier as a plain Guid.
                return ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer)?.Identifier;
            }
        }

        internal LiveENet2InterfaceSympholight Peer { get { return peer; } }

        public event EventHandler LoginFailed;

        public event EventHandler LoginSucceeded;

        public event EventHandler ShareLicenseChanged;

        internal event EventHandler ConfigurationApplied;

        internal event EventHandler NameApplied;

        internal event EventHandler NetworkSettingsDone;

        /// <summary>
        /// Reference comparison: only the exact peer instance given to the constructor matches.
        /// </summary>
        public bool IsResponsibleFor(Torverex.Devices.DeviceManagement.LiveDevice liveDevice)
        {
            return liveDevice == Peer;
        }

        public void SendShareLicenseRequest()
        {
            // No request is queued when the local licence level is Basic. Only an error is logged.
            if (protectionService.LicenseLevel == LicenseLevel.Basic)
            {
                log.Error(ProtectedStrings.Get(316841));
                return;
            }

            var currentSource = sharedLicensingService.GetCurrentSharingSource();
            // Refuses while another source holds the shared licence. Repeating the request is
            // allowed when this client is already the current source.
            if (currentSource != null && currentSource != this)
            {
                log.Error(ProtectedStrings.Get(316968) + currentSource.Name);
                return;
            }

            // The level stored here is read again from the protection service when the message is
            // actually sent.
            shareLicenseRequest = Torverex.Devices.ENet.Management.ENet2MessageCreator.CreateENet2ShareLicenseRequest(sessionIdentifier, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier, (int)protectionService.LicenseLevel);
            // Nothing is sent yet. The request goes out only after the challenge response reaches
            // HandleChallenge.
            SendChallengeRequest();
        }

        /// <summary>
        /// Unlike SendShareLicenseRequest, this performs no level or current-source check before
        /// queuing the refresh.
        /// </summary>
        public void RefreshSharedLicense()
        {
            shareLicenseRefresh = Torverex.Devices.ENet.Management.ENet2MessageCreator.CreateENet2ShareLicenseRefresh(sessionIdentifier, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier, (int)protectionService.LicenseLevel);
            SendChallengeRequest();
        }

        public void NotifyShareLicenseReleased()
        {
            // Only raises the event. The licensing service and the pending messages are left
            // unchanged.
            ShareLicenseChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsCurrentlySharingLicense => sharedLicensingService.GetCurrentSharingSource() == this;

        /// <summary>
        /// The local release happens immediately and is logged, before the peer confirms anything.
        /// The release message is then queued behind a challenge like every other command.
        /// </summary>
        public void SendShareLicenseRelease()
        {
            sharedLicensingService.ReleaseShareLicense(this);
            licenseLog.Info(ProtectedStrings.Get(317057) + Name + ProtectedStrings.Get(317104));
            shareLicenseRelease = Torverex.Devices.ENet.Management.ENet2MessageCreator.CreateENet2ShareLicenseRelease(sessionIdentifier, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier);
            SendChallengeRequest();
        }

        public void SendRestartCommand()
        {
            // Each Send…Command method follows the same pattern: build the message for this
            // session and peer into its slot, then ask for a challenge. Calling one twice before a
            // challenge arrives replaces the first message and leads to two challenge requests.
            restartCommand = Torverex.Devices.ENet.Management.ENet2MessageCreator.CreateENetSympholightRestartCommand(sessionIdentifier, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier);
            SendChallengeRequest();
        }

        public void SendTriggerUpdateCommand()
        {
            triggerUpdateCommand = Torverex.Devices.ENet.Management.ENet2MessageCreator.CreateENetSympholightTriggerUpdateCommand(sessionIdentifier, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier);
            SendChallengeRequest();
        }

        public void SendResetToDefaultsCommand()
        {
            resetToDefaultsCommand = Torverex.Devices.ENet.Management.ENet2MessageCreator.CreateENetSympholightResetToDefaultsCommand(sessionIdentifier, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier);
            SendChallengeRequest();
        }

        public void SendMuteCommand(bool doMute)
        {
            // The flag is stored in the message. HandleCommandResult later reads it back as the
            // DoMute byte, where 0 means unmuting.
            muteCommand = Torverex.Devices.ENet.Management.ENet2MessageCreator.CreateENetSympholightMuteCommand(sessionIdentifier, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier, doMute);
            SendChallengeRequest();
        }

        public void SendUnloadShowCommand()
        {
            unloadShowCommand = Torverex.Devices.ENet.Management.ENet2MessageCreator.CreateENetSympholightUnloadShowCommand(sessionIdentifier, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier);
            SendChallengeRequest();
        }

        public void SetPassword(string password)
        {
            // A null password is treated as an empty one. Pending commands are resent at once with
            // the last received challenge; no new challenge is requested.
            passwordHash = userAuthorization.GetPasswordHash(password ?? string.Empty);
            SendPendingCommands();
        }

        public void CancelSetPassword()
        {
            // Raises NetworkSettingsDone without sending anything. Any pending setNetworkCommand
            // stays in its slot and is still sent on the next challenge.
            NetworkSettingsDone?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The value is not checked here. It is only consumed by OnLoginFailed.
        /// </summary>
        public void SuggestPassword(string password) => suggestedPassword = password;

        public override string ToString()
        {
            // Unlike Name, this cast has no null-conditional, so it needs a peer.
            return ((Torverex.Devices.DeviceManagement.LiveDevice)Peer).Name;
        }

        internal void ApplyConfiguration(Torverex.Base.Devices.DeviceConfiguration configuration, Torverex.Base.Utils.IDateTimeProvider dateTimeProvider)
        {
            // Settings are split into three independent groups: engine settings, name and network.
            // A group is built only if one of its properties is dirty. Once built, it carries all
            // of that group's values, not just the changed ones. Each built group sends its own
            // challenge request, and each challenge resends every command still pending.
            if (configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.EngineFpsProperty)
                || configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.AutoRestoreShowProperty)
                || configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.AutomaticNodeReplacementModeProperty)
                || configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.MaximumLogFileAgeProperty)
                || configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.TimezoneProperty))
            {
                setConfigurationCommand = Torverex.Devices.ENet.Management.ENet2MessageCreator.CreateENetSympholightSetConfiguration(sessionIdentifier, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier);
                setConfigurationCommand.EngineFps = configuration.GetPropertyValue<int>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.EngineFpsProperty);
                // The protocol carries these booleans as bytes: 1 for true, 0 for false.
                setConfigurationCommand.AutoRestoreShow = configuration.GetPropertyValue<bool>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.AutoRestoreShowProperty) ? (byte)1 : (byte)0;
                setConfigurationCommand.AutomaticNodeReplacementMode = configuration.GetPropertyValue<bool>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.AutomaticNodeReplacementModeProperty) ? (byte)1 : (byte)0;
                setConfigurationCommand.MaximumLogFileAge = configuration.GetPropertyValue<short>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.MaximumLogFileAgeProperty);
                // The time zone is sent as its position in dateTimeProvider.Timezones, not as an
                // identifier.
                setConfigurationCommand.TimezoneIndex = dateTimeProvider.Timezones.IndexOf(configuration.GetPropertyValue<TimeZoneInfo>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.TimezoneProperty));
                SendChallengeRequest();
            }

            // The name property comes from the configuration instance itself, unlike the engine
            // and network properties, which are static.
            if (configuration.IsPropertyDirty(configuration.NameProperty))
            {
                setNameCommand = Torverex.Devices.ENet.Management.ENet2MessageCreator.CreateENetSympholightSetName(sessionIdentifier, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier);
                setNameCommand.DeviceName = configuration.GetPropertyValue<string>(configuration.NameProperty);
                SendChallengeRequest();
            }

            if (configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort1ConfigurationProperty)
                || configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort1IpAddressProperty)
                || configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort1SubnetMaskProperty)
                || configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort1GatewayProperty)
                || configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort2ConfigurationProperty)
                || configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort2IpAddressProperty)
                || configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort2SubnetMaskProperty)
                || configuration.IsPropertyDirty(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort2GatewayProperty))
            {
                setNetworkCommand = Torverex.Devices.ENet.Management.ENet2MessageCreator.CreateENetSympholightSetNetwork(sessionIdentifier, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier);
                setNetworkCommand.NetworkPort1Configuration = configuration.GetPropertyValue<Torverex.Contracts.Internal.NetworkPortConfiguration>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort1ConfigurationProperty);
                // Each IPAddress is wrapped in the protocol's IpAddress type before being sent.
                setNetworkCommand.NetworkPort1IpAddress = new Torverex.Devices.ENet.Protocol.IpAddress(configuration.GetPropertyValue<IPAddress>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort1IpAddressProperty));
                setNetworkCommand.NetworkPort1SubnetMask = new Torverex.Devices.ENet.Protocol.IpAddress(configuration.GetPropertyValue<IPAddress>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort1SubnetMaskProperty));
                setNetworkCommand.NetworkPort1Gateway = new Torverex.Devices.ENet.Protocol.IpAddress(configuration.GetPropertyValue<IPAddress>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort1GatewayProperty));

                setNetworkCommand.NetworkPort2Configuration = configuration.GetPropertyValue<Torverex.Contracts.Internal.NetworkPortConfiguration>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort2ConfigurationProperty);
                setNetworkCommand.NetworkPort2IpAddress = new Torverex.Devices.ENet.Protocol.IpAddress(configuration.GetPropertyValue<IPAddress>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort2IpAddressProperty));
                setNetworkCommand.NetworkPort2SubnetMask = new Torverex.Devices.ENet.Protocol.IpAddress(configuration.GetPropertyValue<IPAddress>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort2SubnetMaskProperty));
                setNetworkCommand.NetworkPort2Gateway = new Torverex.Devices.ENet.Protocol.IpAddress(configuration.GetPropertyValue<IPAddress>(SympholightCore.ENet.Management.ENet2DeviceConfigurationSympholight.NetworkPort2GatewayProperty));
                SendChallengeRequest();
            }
        }

        /// <summary>
        /// Takes a message of the peer instance: a challenge, a command result or a licence share
        /// answer goes to its handler; other messages are not for the remote control.
        /// </summary>
        internal void HandleMessage(IENet2Message message)
        {
            // Dispatch is by runtime type. Any other message type falls through with no effect.
            switch (message)
            {
                case ENetSympholightChallengeResponse challengeResponse:
                    HandleChallenge(challengeResponse.Challenge);
                    break;
                case ENetSympholightCommandResponse commandResponse:
                    HandleCommandResult(commandResponse.CommandType, commandResponse.Result);
                    break;
                case ENetSympholightShareLicenseResponse shareLicenseResponse:
                    HandleShareLicenseResponse(shareLicenseResponse);
                    break;
                case ENetSympholightShareLicenseRefreshResponse shareLicenseRefreshResponse:
                    HandleShareLicenseRefreshResponse(shareLicenseRefreshResponse);
                    break;
            }
        }

        /// <summary>
        /// The challenge must be stored before SendPendingCommands runs, because the token is built
        /// from this field.
        /// </summary>
        internal void HandleChallenge(Guid newChallenge)
        {
            challenge = newChallenge;
            SendPendingCommands();
        }

        internal void HandleCommandResult(MessageLayer2Sympholight messageType, ENetSympholightCommandResult result)
        {
            // Success, LoginRequired and LoginFailed are handled. Any other result is ignored, and
            // the pending command stays in its slot.
            switch (result)
            {
                case ENetSympholightCommandResult.Success:
                    // Any successful command proves the password was accepted, so a previous
                    // failure is reported as recovered before the command-specific handling.
                    OnLoginSucceeded();
                    switch (messageType)
                    {
                        case MessageLayer2Sympholight.SympholightRestartCommand:
                            log.Info(ProtectedStrings.Get(317143) + Name + ProtectedStrings.Get(317172));
                            // Clearing the slot stops the command from being resent when a later
                            // challenge arrives.
                            restartCommand = null;
                            break;

                        case MessageLayer2Sympholight.SympholightTriggerUpdateCommand:
                            log.Info(ProtectedStrings.Get(317219) + Name + ProtectedStrings.Get(5737));
                            triggerUpdateCommand = null;
                            break;

                        case MessageLayer2Sympholight.SympholightResetToDefaultsCommand:
                            log.Info(ProtectedStrings.Get(317143) + Name + ProtectedStrings.Get(317312));
                            resetToDefaultsCommand = null;
                            break;

                        case MessageLayer2Sympholight.SympholightMuteCommand:
                            // If the mute slot is already empty, for example on a repeated
                            // response, the fallback text is logged instead of a mute state.
                            var muteState = ProtectedStrings.Get(317375);
                            if (muteCommand != null)
                                muteState = muteCommand.DoMute == 0 ? ProtectedStrings.Get(317417) : ProtectedStrings.Get(317406);
                            log.Info(ProtectedStrings.Get(317432) + Name + ProtectedStrings.Get(317469) + muteState + ProtectedStrings.Get(5737));
                            muteCommand = null;
                            break;

                        case MessageLayer2Sympholight.SympholightUnloadShowCommand:
                            log.Info(ProtectedStrings.Get(317506) + Name + ProtectedStrings.Get(5737));
                            unloadShowCommand = null;
                            break;

                        case MessageLayer2Sympholight.SympholightSetConfigurationCommand:
                            setConfigurationCommand = null;
                            // The three configuration groups raise their own completion events
                            // once the peer confirms them, so callers can wait for each group
                            // separately.
                            ConfigurationApplied?.Invoke(this, EventArgs.Empty);
                            break;

                        case MessageLayer2Sympholight.SympholightSetNameCommand:
                            setNameCommand = null;
                            NameApplied?.Invoke(this, EventArgs.Empty);
                            break;

                        case MessageLayer2Sympholight.SympholightSetNetworkCommand:
                            setNetworkCommand = null;
                            NetworkSettingsDone?.Invoke(this, EventArgs.Empty);
                            break;
                    }
                    break;
                case ENetSympholightCommandResult.LoginRequired:
                    // The pending slots are still filled, so the fresh challenge resends them
                    // automatically.
                    SendChallengeRequest();
                    break;
                case ENetSympholightCommandResult.LoginFailed:
                    OnLoginFailed();
                    break;
            }
        }

        internal void HandleShareLicenseResponse(ENetSympholightShareLicenseResponse response)
        {
            switch (response.Result)
            {
                case ENetSympholightCommandResult.Success:
                    OnLoginSucceeded();
                    // If verification fails, nothing is cleared and no event is raised. The
                    // request stays pending and goes out again with the next challenge.
                    if (VerifyLicenseHash(response.LicenseLevel, response.HashValue1, response.HashValue2, response.HashValue3, response.HashValue4))
                    {
                        LicenseLevel licenseLevel = (LicenseLevel)response.LicenseLevel;
                        // Enum.IsDefined guards the cast of an arbitrary integer from the wire. A
                        // Basic or undefined level is not shared, but the event still fires and
                        // both slots are still cleared.
                        if (Enum.IsDefined(typeof(LicenseLevel), licenseLevel) && licenseLevel != LicenseLevel.Basic && sharedLicensingService.TryShareLicense(this, licenseLevel, false))
                        {
                            log.Info(ProtectedStrings.Get(317740) + ((Torverex.Devices.DeviceManagement.LiveDevice)Peer)?.Name + ProtectedStrings.Get(5737));
                        }

                        ShareLicenseChanged?.Invoke(this, EventArgs.Empty);
                        // This response type answers both requests and releases, so both pending
                        // slots are cleared together.
                        shareLicenseRequest = null;
                        shareLicenseRelease = null;
                    }
                    break;

                case ENetSympholightCommandResult.LoginRequired:
                    SendChallengeRequest();
                    break;

                case ENetSympholightCommandResult.LoginFailed:
                    OnLoginFailed();
                    break;

                case ENetSympholightCommandResult.Error:
                    // An Error still shows that the password was accepted. The request and release
                    // are dropped without raising ShareLicenseChanged.
                    OnLoginSucceeded();
                    shareLicenseRequest = null;
                    shareLicenseRelease = null;
                    log.Error(ProtectedStrings.Get(317638) + ((Torverex.Devices.DeviceManagement.LiveDevice)Peer)?.Name + ProtectedStrings.Get(317681));
                    break;
            }
        }

        internal void HandleShareLicenseRefreshResponse(ENetSympholightShareLicenseRefreshResponse response)
        {
            switch (response.Result)
            {
                case ENetSympholightCommandResult.Success:
                    OnLoginSucceeded();
                    // Verification uses the same challenge and password hash as the outgoing hash.
                    // If either changed between sending and the answer, the check fails and the
                    // refresh stays pending.
                    if (VerifyLicenseHash(response.LicenseLevel, response.HashValue1, response.HashValue2, response.HashValue3, response.HashValue4))
                    {
                        LicenseLevel licenseLevel = (LicenseLevel)response.LicenseLevel;
                        if (Enum.IsDefined(typeof(LicenseLevel), licenseLevel) && licenseLevel != LicenseLevel.Basic)
                        {
                            // The final argument is true here but false for a first share. This is
                            // the only difference from the request path when notifying the
                            // licensing service.
                            sharedLicensingService.TryShareLicense(this, licenseLevel, true);
                        }

                        shareLicenseRefresh = null;
                    }
                    break;

                case ENetSympholightCommandResult.LoginRequired:
                    SendChallengeRequest();
                    break;

                case ENetSympholightCommandResult.LoginFailed:
                    OnLoginFailed();
                    break;

                case ENetSympholightCommandResult.Error:
                    // An Error drops the refresh silently and does not touch the licensing
                    // service.
                    shareLicenseRefresh = null;
                    break;

                case ENetSympholightCommandResult.NotAuthorized:
                    // NotAuthorized is logged and the refresh dropped, but the licensing service
                    // is not told. Releasing the licence is left to other code.
                    log.Info(ProtectedStrings.Get(317057) + ((Torverex.Devices.DeviceManagement.LiveDevice)Peer)?.Name + ProtectedStrings.Get(317807));
                    shareLicenseRefresh = null;
                    break;
            }
        }

        private void OnLoginFailed()
        {
            // The flag is set first, so that the next success raises LoginSucceeded even if the
            // suggested password is what fixes the login.
            loginHasFailed = true;

            if (suggestedPassword != null)
            {
                string password = suggestedPassword;
                // The suggestion is cleared before use, so it is tried only once. Example:
                // SuggestPassword("x") was called. The first failure runs SetPassword("x") and
                // resends. If that fails too, suggestedPassword is null and LoginFailed is raised.
                suggestedPassword = null;
                SetPassword(password);
                return;
            }

            LoginFailed?.Invoke(this, EventArgs.Empty);
        }

        private void OnLoginSucceeded()
        {
            // Without this guard, every successful response would raise LoginSucceeded.
            if (!loginHasFailed) return;
            loginHasFailed = false;
            LoginSucceeded?.Invoke(this, EventArgs.Empty);
        }

        private void SendPendingCommands()
        {
            // Token layout: bytes 0 to 15 hold the challenge, 16 to 31 the session id, 32 to 47
            // the peer id, and the rest the password hash. Example: with a 32-byte password hash
            // the buffer is 80 bytes.
            byte[] tokenData = new byte[48 + passwordHash.Length];
            Buffer.BlockCopy(challenge.ToByteArray(), 0, tokenData, 0, 16);
            Buffer.BlockCopy(sessionIdentifier.ToByteArray(), 0, tokenData, 16, 16);
            Buffer.BlockCopy(((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier.ToByteArray(), 0, tokenData, 32, 16);
            Buffer.BlockCopy(passwordHash, 0, tokenData, 48, passwordHash.Length);

            byte[] tokenHash;
            lock (hashAlgorithm)
            {
                hashAlgorithm.ComputeHash(tokenData);
                tokenHash = hashAlgorithm.Hash;
            }

            // With a digest of unexpected length, nothing at all is sent.
            if (tokenHash.Length != 32)
            {
                return;
            }

            // The 32-byte digest is cut into four consecutive 8-byte values. BitConverter reads
            // them in the machine's byte order.
            long accessToken1 = BitConverter.ToInt64(tokenHash, 0);
            long accessToken2 = BitConverter.ToInt64(tokenHash, 8);
            long accessToken3 = BitConverter.ToInt64(tokenHash, 16);
            long accessToken4 = BitConverter.ToInt64(tokenHash, 24);

            // Every pending command receives the same token from this one challenge. Each command
            // kind is checked and sent in turn, so one challenge can send several messages.
            if (restartCommand != null)
            {
                restartCommand.AccessToken1 = accessToken1;
                restartCommand.AccessToken2 = accessToken2;
                restartCommand.AccessToken3 = accessToken3;
                restartCommand.AccessToken4 = accessToken4;
                ((Peer.Device as A.SympholightRemoteENet2Device))?.SendMessage(restartCommand, null);
            }

            if (triggerUpdateCommand != null)
            {
                triggerUpdateCommand.AccessToken1 = accessToken1;
                triggerUpdateCommand.AccessToken2 = accessToken2;
                triggerUpdateCommand.AccessToken3 = accessToken3;
                triggerUpdateCommand.AccessToken4 = accessToken4;
                ((Peer.Device as A.SympholightRemoteENet2Device))?.SendMessage(triggerUpdateCommand, null);
            }
            if (resetToDefaultsCommand != null)
            {
                resetToDefaultsCommand.AccessToken1 = accessToken1;
                resetToDefaultsCommand.AccessToken2 = accessToken2;
                resetToDefaultsCommand.AccessToken3 = accessToken3;
                resetToDefaultsCommand.AccessToken4 = accessToken4;
                ((Peer.Device as A.SympholightRemoteENet2Device))?.SendMessage(resetToDefaultsCommand, null);
            }

            if (muteCommand != null)
            {
                muteCommand.AccessToken1 = accessToken1;
                muteCommand.AccessToken2 = accessToken2;
                muteCommand.AccessToken3 = accessToken3;
                muteCommand.AccessToken4 = accessToken4;
                ((Peer.Device as A.SympholightRemoteENet2Device))?.SendMessage(muteCommand, null);
            }

            if (unloadShowCommand != null)
            {
                unloadShowCommand.AccessToken1 = accessToken1;
                unloadShowCommand.AccessToken2 = accessToken2;
                unloadShowCommand.AccessToken3 = accessToken3;
                unloadShowCommand.AccessToken4 = accessToken4;
                ((Peer.Device as A.SympholightRemoteENet2Device))?.SendMessage(unloadShowCommand, null);
            }

            if (setConfigurationCommand != null)
            {
                setConfigurationCommand.AccessToken1 = accessToken1;
                setConfigurationCommand.AccessToken2 = accessToken2;
                setConfigurationCommand.AccessToken3 = accessToken3;
                setConfigurationCommand.AccessToken4 = accessToken4;
                ((Peer.Device as A.SympholightRemoteENet2Device))?.SendMessage(setConfigurationCommand, null);
            }

            if (setNameCommand != null)
            {
                setNameCommand.AccessToken1 = accessToken1;
                setNameCommand.AccessToken2 = accessToken2;
                setNameCommand.AccessToken3 = accessToken3;
                setNameCommand.AccessToken4 = accessToken4;
                ((Peer.Device as A.SympholightRemoteENet2Device))?.SendMessage(setNameCommand, null);
            }

            if (setNetworkCommand != null)
            {
                setNetworkCommand.AccessToken1 = accessToken1;
                setNetworkCommand.AccessToken2 = accessToken2;
                setNetworkCommand.AccessToken3 = accessToken3;
                setNetworkCommand.AccessToken4 = accessToken4;
                ((Peer.Device as A.SympholightRemoteENet2Device))?.SendMessage(setNetworkCommand, null);
            }

            // A licence request carries a hash rather than the plain access token. That hash
            // covers the token bytes plus the licence level, so the level cannot be changed
            // without breaking it.
            if (shareLicenseRequest != null)
            {
                // The level is read again at send time, so a level change after
                // SendShareLicenseRequest is what the peer receives.
                shareLicenseRequest.LicenseLevel = (int)protectionService.LicenseLevel;

                // Four bytes are appended for the level. Example: an 80-byte token gives an
                // 84-byte buffer.
                byte[] licenseData = new byte[tokenData.Length + 4];
                Buffer.BlockCopy(tokenData, 0, licenseData, 0, tokenData.Length);
                Buffer.BlockCopy(BitConverter.GetBytes(shareLicenseRequest.LicenseLevel), 0, licenseData, tokenData.Length, 4);

                byte[] licenseHash;
                lock (hashAlgorithm)
                {
                    hashAlgorithm.ComputeHash(licenseData);
                    licenseHash = hashAlgorithm.Hash;
                }

                if (licenseHash.Length != 32)
                {
                    // Returning here also skips sending any pending refresh and release.
                    return;
                }

                shareLicenseRequest.HashValue1 = BitConverter.ToInt64(licenseHash, 0);
                shareLicenseRequest.HashValue2 = BitConverter.ToInt64(licenseHash, 8);
                shareLicenseRequest.HashValue3 = BitConverter.ToInt64(licenseHash, 16);
                shareLicenseRequest.HashValue4 = BitConverter.ToInt64(licenseHash, 24);

                ((Peer.Device as A.SympholightRemoteENet2Device))?.SendMessage(shareLicenseRequest, null);
            }

            if (shareLicenseRefresh != null)
            {
                // The refresh uses the same level-bound hash as the request.
                shareLicenseRefresh.LicenseLevel = (int)protectionService.LicenseLevel;

                byte[] licenseData = new byte[tokenData.Length + 4];
                Buffer.BlockCopy(tokenData, 0, licenseData, 0, tokenData.Length);
                Buffer.BlockCopy(BitConverter.GetBytes(shareLicenseRefresh.LicenseLevel), 0, licenseData, tokenData.Length, 4);

                byte[] licenseHash;
                lock (hashAlgorithm)
                {
                    hashAlgorithm.ComputeHash(licenseData);
                    licenseHash = hashAlgorithm.Hash;
                }

                if (licenseHash.Length != 32)
                {
                    return;
                }

                shareLicenseRefresh.HashValue1 = BitConverter.ToInt64(licenseHash, 0);
                shareLicenseRefresh.HashValue2 = BitConverter.ToInt64(licenseHash, 8);
                shareLicenseRefresh.HashValue3 = BitConverter.ToInt64(licenseHash, 16);
                shareLicenseRefresh.HashValue4 = BitConverter.ToInt64(licenseHash, 24);

                ((Peer.Device as A.SympholightRemoteENet2Device))?.SendMessage(shareLicenseRefresh, null);
            }

            if (shareLicenseRelease != null)
            {
                // A release uses the plain access token, like the commands, with no level in its
                // hash.
                shareLicenseRelease.AccessToken1 = accessToken1;
                shareLicenseRelease.AccessToken2 = accessToken2;
                shareLicenseRelease.AccessToken3 = accessToken3;
                shareLicenseRelease.AccessToken4 = accessToken4;
                ((Peer.Device as A.SympholightRemoteENet2Device))?.SendMessage(shareLicenseRelease, null);
            }
        }

        private void SendChallengeRequest()
        {
            // Challenge requests are not deduplicated. Each call sends one, and each answer
            // triggers a full resend of every pending slot.
            var challengeRequest = Torverex.Devices.ENet.Management.ENet2MessageCreator.CreateENetSympholightChallengeRequest(sessionIdentifier, ((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier);
            ((Peer.Device as A.SympholightRemoteENet2Device))?.SendMessage(challengeRequest, null);
        }

        private bool VerifyLicenseHash(int licenseLevel, long hashValue1, long hashValue2, long hashValue3, long hashValue4)
        {
            // Rebuilds the licence-request layout, 48 fixed bytes plus the password hash plus 4
            // level bytes, using the level the peer returned. Example: with a 32-byte password
            // hash the buffer is 84 bytes.
            byte[] data = new byte[52 + passwordHash.Length];
            Buffer.BlockCopy(challenge.ToByteArray(), 0, data, 0, 16);
            Buffer.BlockCopy(sessionIdentifier.ToByteArray(), 0, data, 16, 16);
            Buffer.BlockCopy(((Torverex.Devices.DeviceManagement.LiveDevice<Guid>)Peer).Identifier.ToByteArray(), 0, data, 32, 16);
            Buffer.BlockCopy(passwordHash, 0, data, 48, passwordHash.Length);
            Buffer.BlockCopy(BitConverter.GetBytes(licenseLevel), 0, data, 48 + passwordHash.Length, 4);

            lock (hashAlgorithm)
            {
                hashAlgorithm.ComputeHash(data);
                data = hashAlgorithm.Hash;
            }

            // A digest of unexpected length counts as a failed verification.
            if (data.Length != 32)
            {
                return false;
            }

            long expected1 = BitConverter.ToInt64(data, 0);
            long expected2 = BitConverter.ToInt64(data, 8);
            long expected3 = BitConverter.ToInt64(data, 16);
            long expected4 = BitConverter.ToInt64(data, 24);

            // All four 64-bit parts must match the peer's values. A mismatch in any part returns
            // false.
            if (expected1 == hashValue1 && expected2 == hashValue2 && expected3 == hashValue3)
            {
                return expected4 == hashValue4;
            }

            return false;
        }
    }
}
