/*
 * Answers authenticated commands from one remote peer device over ENet2: license share, refresh
 * and release, restart, update, reset, mute, show unload, configuration, name and network changes.
 * SendSympholightChallengeResponse sends a fresh random nonce and records the time. Each incoming
 * command must then arrive within 10 s and carry a SHA-256 digest over that nonce, the peer's
 * identifier, this side's identifier and the password bytes, plus the license level for license
 * messages. A matching digest closes the window, so one challenge authorizes one successful
 * command. Replies go through the peer's device. License replies are signed with CreateHmac over
 * the same nonce. The password bytes are cached and decoded again when the configured Base64
 * string changes, and the shared hash object is used only under a lock.
 */
using System;
using System.Text;
using System.IO;
using log4net;
using Torverex.Base.Protection;
using SympholightCore.ShowManagement.Persistence;
using System.Security.Cryptography;
using Torverex.Devices.ENet.Management;
using Torverex.Contracts.Internal.Threading;
using Torverex.Contracts.Internal;
using Torverex.Devices.ENet.Protocol;
using Torverex.Base.Utils;
using SympholightCore.Cooperation;
using Torverex.OldRenderEngine.Engine.Core;

namespace SympholightCore
{
    /// <summary>
    /// Each instance serves a single peer. It passes itself to the licensing service as the share
    /// source, and IsCurrentlySharingLicense compares the service's current source against this
    /// same reference.
    /// </summary>
    internal sealed class SympholightRemoteLicensingEntry : ISharedLicensingSource
    {
        /// <summary>
        /// The hash object is shared by every instance. CreateHmac and both CheckChallengeResponse
        /// overloads use it only under a lock, because the digest is read back through the Hash
        /// property after ComputeHash, and a computation on another thread in between would replace
        /// it.
        /// </summary>
        private static readonly HashAlgorithm hashProvider;

        static SympholightRemoteLicensingEntry()
        {
            // SHA-256 yields a 32-byte digest, which the hashing methods split into four 8-byte
            // Int64 values.
            hashProvider = new SHA256Managed();
            hashProvider.Initialize();
        }

        /// <summary>
        /// Receives Info lines for license sharing, mute, unload, configuration, name and network
        /// changes, and a Warn when saving the configuration fails.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger("SYMPHOLIGHT", "REMLIC");

        /// <summary>
        /// Resolved from the IoC container once per instance. It is used to share, refresh and
        /// release the license, to report the non-shared level, and to query the current sharing
        /// source.
        /// </summary>
        private readonly ISharedLicensingService licensing = Torverex.Base.IoC.Get<ISharedLicensingService>();

        public SympholightRemoteLicensingEntry(
            ISympholightConfigurationInternal syConf, Guid syId, LiveENet2InterfaceSympholight lv,
            EngineCore core, Torverex.Devices.DeviceManagement.DevicesManager devicesMananger, IPlatformFeatures platformFeatures, IPathHelper paths, ShowFileManager showFileManager,
            ISynchronizationTarget synchronizationTarget, IUserAuthorization userAuthorization)
        {
            // Only userAuthorization is checked, because the fallback in the catch block below
            // calls it during construction. The other arguments are stored as given.
            if (userAuthorization == null)
            {
                throw new ArgumentNullException("userAuthorization");
            }

            this.syConf = syConf;
            this.syId = syId;
            this.core = core;
            this.devicesMananger = devicesMananger;
            this.platformFeatures = platformFeatures;
            this.paths = paths;
            this.showFileManager = showFileManager;
            this.synchronizationTarget = synchronizationTarget;
            this.userAuthorization = userAuthorization;
            peer = lv;
            // The decoded bytes feed every digest. The raw string is also kept, so the hashing
            // methods can notice a changed configured password by comparing strings.
            try
            {
                password = syConf.Password;
                passwordBytes = Torverex.Base.Utils.Base64.Decode(password);
            }
            catch (Exception)
            {
                // When decoding throws, the hash of an empty password is used and its Base64 form
                // is written back to the configuration. That makes password equal to
                // syConf.Password, so later comparisons do not retry the failing decode.
                passwordBytes = userAuthorization.GetPasswordHash(String.Empty);
                password = syConf.Password = Convert.ToBase64String(passwordBytes);
            }
        }

        private readonly ISympholightConfigurationInternal syConf;

        /// <summary>
        /// This side's identifier. It is sent as the sender of every reply and hashed at bytes
        /// 32-47 of every digest.
        /// </summary>
        private readonly Guid syId;

        /// <summary>
        /// Device talked to.
        /// </summary>
        private readonly LiveENet2InterfaceSympholight peer;

        /// <summary>
        /// Device talked to.
        /// </summary>
        public LiveENet2InterfaceSympholight Peer
        {
            get { return peer; }
        }

        public string Name
        {
            // Null when there is no peer, because the ?. operator short-circuits.
            get { return peer?.Name; }
        }

        private readonly EngineCore core;

        private readonly Torverex.Devices.DeviceManagement.DevicesManager devicesMananger;

        private readonly IPlatformFeatures platformFeatures;

        private readonly IPathHelper paths;

        private readonly ShowFileManager showFileManager;

        private readonly ISynchronizationTarget synchronizationTarget;

        private readonly IUserAuthorization userAuthorization;

        /// <summary>
        /// Last configured password string that was decoded. Before each digest it is compared by
        /// value with syConf.Password to detect a change.
        /// </summary>
        private string password;

        /// <summary>
        /// Placed at offset 48 of every digest input. Its length decides the total input size.
        /// </summary>
        private byte[] passwordBytes;

        /// <summary>
        /// Random nonce of current/last challenge-response.
        /// </summary>
        private Guid challengeResponse;

        /// <summary>
        /// Motonic counter value of last issued challenge, moved out of the response window once the challenge has been answered.
        /// </summary>
        private long lastChallenge;

        /// <summary>
        /// Opens a challenge round: a new nonce replaces the old one, and the microsecond counter
        /// value starts a 10 s window. Digests computed for any earlier nonce stop matching, and at
        /// most one command can then pass CheckChallengeResponse before the next challenge.
        /// </summary>
        public void SendSympholightChallengeResponse()
        {
            this.challengeResponse = Guid.NewGuid();
            this.lastChallenge = HighResolutionCounter.MicrosValue;
            (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                ENet2MessageCreator.CreateENetSympholightChallengeResponse(this.syId, this.peer.Identifier, this.challengeResponse));
        }

        public void SendENet2ShareLicenseRequest(ENetSympholightShareLicenseRequest e)
        {
            // Give the device 10 s to request a share license response after receiving the challenge.
            // Check this in case he is talking rubbish.
            if (HighResolutionCounter.MicrosValue > this.lastChallenge + 10 * 1000000L)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENet2ShareLicenseResponse(this.syId, this.peer.Identifier, 0, ENetSympholightCommandResult.ChallengeResponseNonceInvalid));
                // Reached when more than 10 * 1,000,000 µs have passed since the challenge.
                // Example: a challenge at 5,000,000 and a request at 14,000,000 passes, while a
                // request at 15,000,001 fails. It is also reached after an earlier command
                // consumed the challenge, which moves lastChallenge to long.MinValue / 2.
                return;
            }

            // The requested level is part of the hashed input, so a request whose level differs
            // from the one the peer hashed fails here. On success the check also closes the
            // challenge window.
            if (!this.CheckChallengeResponse(e.LicenseLevel, e.HashValue1, e.HashValue2, e.HashValue3, e.HashValue4))
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENet2ShareLicenseResponse(this.syId, this.peer.Identifier, 0, ENetSympholightCommandResult.ChallengeResponseInvalid));
                return;
            }

            var succ = false;
            // The level arrives as an int. Enum.IsDefined rejects values with no named
            // LicenseLevel member, which leaves succ false and produces LicenseNotAvailable.
            var level = (Torverex.Base.Protection.LicenseLevel) e.LicenseLevel;
            if (Enum.IsDefined(typeof(LicenseLevel), level))
            {
                // Passes this entry as the source object. IsCurrentlySharingLicense later compares
                // the service's current source with this reference.
                succ = this.licensing.TryShareLicense(this, level);
            }

            if (!succ)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENet2ShareLicenseResponse(this.syId, this.peer.Identifier, 0, ENetSympholightCommandResult.LicenseNotAvailable));
                return;
            }
            this.log.Info("Sharing license with " + this.Peer.Name + ".");
            // The reply carries the level returned by GetNonSharedLicenseLevel, not the level the
            // peer asked for.
            var response = ENet2MessageCreator.CreateENet2ShareLicenseResponse(this.syId, this.peer.Identifier,
                (int) this.licensing.GetNonSharedLicenseLevel(), ENetSympholightCommandResult.Success);
            // Signs the reply over the level it carries, with the same nonce, identifiers and
            // password used to verify the request. The nonce is still unchanged here, because only
            // SendSympholightChallengeResponse replaces it, so the peer can check the reply
            // against its own challenge.
            this.CreateHmac(response.LicenseLevel, out response.HashValue1, out response.HashValue2, out response.HashValue3, out response.HashValue4);
            (this.peer.Device as SympholightRemoteDevice)?.SendMessage(response);
        }

        /// <summary>
        /// Follows the share-request sequence with three differences: TryShareLicense gets true as
        /// its third argument, replies use refresh-response messages with LicenseRefreshFailed on
        /// failure, and nothing is logged on success.
        /// </summary>
        public void SendENet2ShareLicenseRefresh(ENetSympholightShareLicenseRefresh e)
        {
            // Give the device 10 s to request a share license refresh response after receiving the challenge.
            // Check this in case he is talking rubbish.
            if (HighResolutionCounter.MicrosValue > this.lastChallenge + 10 * 1000000L)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENet2ShareLicenseRefreshResponse(this.syId, this.peer.Identifier, 0, ENetSympholightCommandResult.ChallengeResponseNonceInvalid));
                return;
            }

            if (!this.CheckChallengeResponse(e.LicenseLevel, e.HashValue1, e.HashValue2, e.HashValue3, e.HashValue4))
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENet2ShareLicenseRefreshResponse(this.syId, this.peer.Identifier, 0, ENetSympholightCommandResult.ChallengeResponseInvalid));
                return;
            }

            var succ = false;
            var level = (Torverex.Base.Protection.LicenseLevel) e.LicenseLevel;
            if (Enum.IsDefined(typeof(LicenseLevel), level))
            {
                succ = this.licensing.TryShareLicense(this, level, true);
            }

            if (!succ)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENet2ShareLicenseRefreshResponse(this.syId, this.peer.Identifier, 0, ENetSympholightCommandResult.LicenseRefreshFailed));
                return;
            }

            var response = ENet2MessageCreator.CreateENet2ShareLicenseRefreshResponse(this.syId, this.peer.Identifier,
                (int) this.licensing.GetNonSharedLicenseLevel(), ENetSympholightCommandResult.Success);
            this.CreateHmac(response.LicenseLevel, out response.HashValue1, out response.HashValue2, out response.HashValue3, out response.HashValue4);
            (this.peer.Device as SympholightRemoteDevice)?.SendMessage(response);
        }

        /// <summary>
        /// Release is authenticated by the four access tokens alone, with no level in the digest.
        /// Every reply, including errors, is built as a share-license response.
        /// </summary>
        public void SendENet2ShareLicenseRelease(ENetSympholightShareLicenseRelease e)
        {
            // Give the device 10 s to request a share license response after receiving the challenge.
            // Check this in case he is talking rubbish.
            if (HighResolutionCounter.MicrosValue > this.lastChallenge + 10 * 1000000L)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENet2ShareLicenseResponse(this.syId, this.peer.Identifier, 0, ENetSympholightCommandResult.ChallengeResponseNonceInvalid));
                return;
            }

            // This overload hashes 48 + password-length bytes: nonce, peer identifier, own
            // identifier and password, with no trailing level.
            if (!this.CheckChallengeResponse(e.AccessToken1, e.AccessToken2, e.AccessToken3, e.AccessToken4))
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENet2ShareLicenseResponse(this.syId, this.peer.Identifier, 0, ENetSympholightCommandResult.ChallengeResponseInvalid));
                return;
            }

            // No outcome of the release is checked before the Success reply below is built.
            this.licensing.ReleaseShareLicense(this);

            this.log.Info("Stopped sharing license with " + this.Peer.Name + ".");
            var response = ENet2MessageCreator.CreateENet2ShareLicenseResponse(this.syId, this.peer.Identifier, 0, ENetSympholightCommandResult.Success);
            // Level 0 goes into both the reply field and the signed digest.
            this.CreateHmac(response.LicenseLevel, out response.HashValue1, out response.HashValue2, out response.HashValue3, out response.HashValue4);

            (this.peer.Device as SympholightRemoteDevice)?.SendMessage(response);
        }

        /// <summary>
        /// The restart, trigger-update, reset, mute and unload handlers share one shape: window
        /// check, access-token digest check, a Success command response tagged with that command's
        /// message type, then the action itself.
        /// </summary>
        public void SendENetSympholightRestartCommand(ENetSympholightRestartCommand e)
        {
            // Give the device 10 s to request doing stuff after receiving the challenge.
            // Check this in case he is talking rubbish.
            if (HighResolutionCounter.MicrosValue > this.lastChallenge + 10 * 1000000L)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightRestartCommand, ENetSympholightCommandResult.ChallengeResponseNonceInvalid));
                return;
            }

            if (!this.CheckChallengeResponse(e.AccessToken1, e.AccessToken2, e.AccessToken3, e.AccessToken4))
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightRestartCommand, ENetSympholightCommandResult.ChallengeResponseInvalid));
                return;
            }

            (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier, MessageLayer2Sympholight.SympholightRestartCommand,
                    ENetSympholightCommandResult.Success));

            // The Success reply is already queued before this capability check, so the peer
            // receives it both when the restart runs and when CanRestart is false.
            if (this.platformFeatures.CanRestart)
            {
                this.platformFeatures.Restart();
            }
        }

        public void SendENetSympholightTriggerUpdateCommand(ENetSympholightTriggerUpdateCommand e)
        {
            // Give the device 10 s to request doing stuff after receiving the challenge.
            // Check this in case he is talking rubbish.
            if (HighResolutionCounter.MicrosValue > this.lastChallenge + 10 * 1000000L)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightTriggerUpdateCommand, ENetSympholightCommandResult.ChallengeResponseNonceInvalid));
                return;
            }

            if (!this.CheckChallengeResponse(e.AccessToken1, e.AccessToken2, e.AccessToken3, e.AccessToken4))
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightTriggerUpdateCommand, ENetSympholightCommandResult.ChallengeResponseInvalid));
                return;
            }

            (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier, MessageLayer2Sympholight.SympholightTriggerUpdateCommand,
                    ENetSympholightCommandResult.Success));

            // The && short-circuits: CheckForUpdate is called only when CanTriggerUpdate is true,
            // and TriggerUpdate runs only when CheckForUpdate returns true. The Success reply
            // above does not depend on either.
            if (this.platformFeatures.CanTriggerUpdate && this.platformFeatures.CheckForUpdate())
            {
                this.platformFeatures.TriggerUpdate();
            }
        }

        public void SendENetSympholightResetToDefaultsCommand(ENetSympholightResetToDefaultsCommand e)
        {
            // Give the device 10 s to request doing stuff after receiving the challenge.
            // Check this in case he is talking rubbish.
            if (HighResolutionCounter.MicrosValue > this.lastChallenge + 10 * 1000000L)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightResetToDefaultsCommand, ENetSympholightCommandResult.ChallengeResponseNonceInvalid));
                return;
            }

            if (!this.CheckChallengeResponse(e.AccessToken1, e.AccessToken2, e.AccessToken3, e.AccessToken4))
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightResetToDefaultsCommand, ENetSympholightCommandResult.ChallengeResponseInvalid));
                return;
            }

            (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier, MessageLayer2Sympholight.SympholightResetToDefaultsCommand,
                    ENetSympholightCommandResult.Success));

            // Reset runs only where the platform reports it can. The reply was already sent either
            // way.
            if (this.platformFeatures.CanReset)
            {
                this.platformFeatures.Reset();
            }
        }

        public void SendENetSympholightMuteCommand(ENetSympholightMuteCommand e)
        {
            // Give the device 10 s to request doing stuff after receiving the challenge.
            // Check this in case he is talking rubbish.
            if (HighResolutionCounter.MicrosValue > this.lastChallenge + 10 * 1000000L)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightMuteCommand, ENetSympholightCommandResult.ChallengeResponseNonceInvalid));
                return;
            }

            if (!this.CheckChallengeResponse(e.AccessToken1, e.AccessToken2, e.AccessToken3, e.AccessToken4))
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightMuteCommand, ENetSympholightCommandResult.ChallengeResponseInvalid));
                return;
            }

            (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier, MessageLayer2Sympholight.SympholightMuteCommand,
                    ENetSympholightCommandResult.Success));

            // A positive DoMute mutes all outputs, and zero unmutes them.
            var me = e.DoMute > 0;
            // The flag is captured in a local, and the SetMuted call is handed to the
            // synchronization target instead of being made directly in this handler.
            this.synchronizationTarget.ExecuteSynchronized(() => this.devicesMananger.SetMuted(me));
            var ip = "unknown address";
            // Device is read once into a local, so the null check and the address lookup see the
            // same object. With no device, the log shows the placeholder text instead.
            var device = this.peer.Device;
            if (device != null)
            {
                ip = device.IpAddress.ToString();
            }
            var muted = me ? "muted" : "unmuted";
            this.log.Info("Device " + muted + " all outputs at " + this.Peer.Name + " (" + ip + ").");
        }

        public void SendENetSympholightUnloadShowCommand(ENetSympholightUnloadShowCommand e)
        {
            // Give the device 10 s to request doing stuff after receiving the challenge.
            // Check this in case he is talking rubbish.
            if (HighResolutionCounter.MicrosValue > this.lastChallenge + 10 * 1000000L)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightUnloadShowCommand, ENetSympholightCommandResult.ChallengeResponseNonceInvalid));
                return;
            }

            if (!this.CheckChallengeResponse(e.AccessToken1, e.AccessToken2, e.AccessToken3, e.AccessToken4))
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightUnloadShowCommand, ENetSympholightCommandResult.ChallengeResponseInvalid));
                return;
            }

            (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                    MessageLayer2Sympholight.SympholightUnloadShowCommand,
                    ENetSympholightCommandResult.Success));

            // Unloading is done by creating a new show, routed through the synchronization target
            // like the mute change.
            this.synchronizationTarget.ExecuteSynchronized(this.CreateNewShow);
            var ip = "unknown address";
            var device = this.peer.Device;
            if (device != null)
            {
                ip = device.IpAddress.ToString();
            }
            this.log.Info("Device unloading show at " + this.Peer.Name + " (" + ip + ").");
        }

        public void SendENetSympholightSetConfiguration(ENetSympholightSetConfiguration e)
        {
            // Give the device 10 s to request doing stuff after receiving the challenge.
            // Check this in case he is talking rubbish.
            if (HighResolutionCounter.MicrosValue > this.lastChallenge + 10 * 1000000L)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightSetConfigurationCommand, ENetSympholightCommandResult.ChallengeResponseNonceInvalid));
                return;
            }

            if (!this.CheckChallengeResponse(e.AccessToken1, e.AccessToken2, e.AccessToken3, e.AccessToken4))
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightSetConfigurationCommand, ENetSympholightCommandResult.ChallengeResponseInvalid));
                return;
            }

            // Unlike the command handlers above, this one applies and saves the settings first and
            // sends the Success reply last. Any nonzero flag value becomes true.
            this.syConf.IsAutoRestoreProjectEnabled = e.AutoRestoreShow != 0;
            this.syConf.IsAutomaticNodeReplacementEnabled = e.AutomaticNodeReplacementMode != 0;
            // A zero or negative age leaves the stored maximum unchanged.
            if (e.MaximumLogFileAge > 0)
            {
                this.syConf.MaximumLogFileAge = e.MaximumLogFileAge;
            }
            this.syConf.TimezoneIndex = e.TimezoneIndex;
            var fps = e.EngineFps;
            // Clamps the rate to 1..60, with 30 as the default for zero or negative values.
            // Examples: 0 → 30, 45 → 45, 120 → 60. This keeps the byte cast and the division below
            // in range.
            if (fps <= 0)
            {
                fps = 30;
            }
            else if (fps > 60)
            {
                fps = 60;
            }
            this.syConf.EngineFps = (byte)fps;
            // Microseconds per frame, using integer division: 60 fps → 16,666, 30 fps → 33,333, 1
            // fps → 1,000,000. The clamp above means fps is never 0 here.
            this.core.UpdateInterval = 1000000 / fps;
            // SaveConfiguration only logs its own failures, so a failed save still ends with the
            // Success reply below.
            this.SaveConfiguration();
            var ip = "unknown address";
            var device = this.peer.Device;
            if (device != null)
            {
                ip = device.IpAddress.ToString();
            }
            this.log.Info("Device applied new configuration at " + this.Peer.Name + " (" + ip + ").");

            (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier, MessageLayer2Sympholight.SympholightSetConfigurationCommand,
                    ENetSympholightCommandResult.Success));
        }

        public void SendENetSympholightSetName(ENetSympholightSetName e)
        {
            // Give the device 10 s to request doing stuff after receiving the challenge.
            // Check this in case he is talking rubbish.
            if (HighResolutionCounter.MicrosValue > this.lastChallenge + 10 * 1000000L)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightSetNameCommand, ENetSympholightCommandResult.ChallengeResponseNonceInvalid));
                return;
            }

            if (!this.CheckChallengeResponse(e.AccessToken1, e.AccessToken2, e.AccessToken3, e.AccessToken4))
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightSetNameCommand, ENetSympholightCommandResult.ChallengeResponseInvalid));
                return;
            }

            // A null name is stored as an empty string, so the saved configuration and the log
            // line always get a string.
            this.syConf.Name = e.DeviceName ?? String.Empty;

            this.SaveConfiguration();
            var ip = "unknown address";
            var device = this.peer.Device;
            if (device != null)
            {
                ip = device.IpAddress.ToString();
            }
            // Logs the peer's name and address, followed by the name now stored in the
            // configuration.
            this.log.Info("Device changed name from " + this.Peer.Name + " (" + ip + ") to " + this.syConf.Name);

            (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                    MessageLayer2Sympholight.SympholightSetNameCommand, ENetSympholightCommandResult.Success));
        }

        public void SendENetSympholightSetNetwork(ENetSympholightSetNetwork e)
        {
            // Give the device 10 s to request doing stuff after receiving the challenge.
            // Check this in case he is talking rubbish.
            if (HighResolutionCounter.MicrosValue > this.lastChallenge + 10 * 1000000L)
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightSetNetworkSettingsCommand, ENetSympholightCommandResult.ChallengeResponseNonceInvalid));
                return;
            }

            if (!this.CheckChallengeResponse(e.AccessToken1, e.AccessToken2, e.AccessToken3, e.AccessToken4))
            {
                (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                    ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                        MessageLayer2Sympholight.SympholightSetNetworkSettingsCommand, ENetSympholightCommandResult.ChallengeResponseInvalid));
                return;
            }

            // Both ports' settings are built from the message fields and applied in one call. This
            // handler does not call SaveConfiguration.
            this.platformFeatures.ApplyNetworkSettings(
                new NetworkPortSettings(e.NetworkPort1Configuration, e.NetworkPort1IpAddress, e.NetworkPort1SubnetMask, e.NetworkPort1Gateway),
                new NetworkPortSettings(e.NetworkPort2Configuration, e.NetworkPort2IpAddress, e.NetworkPort2SubnetMask, e.NetworkPort2Gateway)
            );

            var ip = "unknown address";
            var device = this.peer.Device;
            if (device != null)
            {
                ip = device.IpAddress.ToString();
            }
            this.log.Info("Device applied new network settings at " + this.Peer.Name + " (" + ip + ").");

            (this.peer.Device as SympholightRemoteDevice)?.SendMessage(
                ENet2MessageCreator.CreateENetSympholightCommandResponse(this.syId, this.peer.Identifier,
                    MessageLayer2Sympholight.SympholightSetNetworkSettingsCommand, ENetSympholightCommandResult.Success));
        }


        /// <summary>
        /// Signs outgoing license replies. It builds the same input layout as the level-carrying
        /// CheckChallengeResponse and splits the SHA-256 digest into four Int64 outputs.
        /// </summary>
        private void CreateHmac(int licenseLevel, out Int64 hmac1, out Int64 hmac2, out Int64 hmac3, out Int64 hmac4)
        {
            // Decodes again only when the configured string differs from the cached one, using the
            // same empty-password fallback and write-back as the constructor.
            if (this.password != this.syConf.Password)
            {
                try
                {
                    this.password = this.syConf.Password;
                    this.passwordBytes = Torverex.Base.Utils.Base64.Decode(this.password);
                }
                catch (Exception)
                {
                    this.passwordBytes = this.userAuthorization.GetPasswordHash(String.Empty);
                    this.password = this.syConf.Password = Convert.ToBase64String(this.passwordBytes);
                }
            }

            // Input layout: bytes 0-15 nonce, 16-31 peer identifier, 32-47 own identifier, then
            // the password bytes, then the level's 4 bytes in machine byte order. Example: a
            // 32-byte password gives 16 + 16 + 16 + 32 + 4 = 84 bytes, with the level at offset
            // 80.
            var data = new byte[16 + 16 + 16 + this.passwordBytes.Length + 4];
            Buffer.BlockCopy(this.challengeResponse.ToByteArray(), 0, data, 0, 16);
            Buffer.BlockCopy(this.peer.Identifier.ToByteArray(), 0, data, 16, 16);
            Buffer.BlockCopy(this.syId.ToByteArray(), 0, data, 32, 16);
            Buffer.BlockCopy(this.passwordBytes, 0, data, 48, this.passwordBytes.Length);
            Buffer.BlockCopy(BitConverter.GetBytes(licenseLevel), 0, data, 48 + this.passwordBytes.Length, 4);

            // ComputeHash and the read of Hash happen under one lock, so another instance's
            // computation cannot overwrite Hash in between.
            lock (SympholightRemoteLicensingEntry.hashProvider)
            {
                SympholightRemoteLicensingEntry.hashProvider.ComputeHash(data);

                var hash = SympholightRemoteLicensingEntry.hashProvider.Hash;
                if (hash.Length == 32)
                {
                    // Each Int64 reads 8 bytes in machine byte order, and offsets 0, 8, 16 and 24
                    // cover all 32 digest bytes.
                    hmac1 = BitConverter.ToInt64(hash, 0);
                    hmac2 = BitConverter.ToInt64(hash, 8);
                    hmac3 = BitConverter.ToInt64(hash, 16);
                    hmac4 = BitConverter.ToInt64(hash, 24);
                }
                else
                {
                    hmac1 = 0;
                    hmac2 = 0;
                    hmac3 = 0;
                    hmac4 = 0;
                }
            }
        }

        /// <summary>
        /// Writes the configuration XML in the versioned data folder. FileMode.Create truncates or
        /// creates the file, and FileShare.Read lets readers open it meanwhile. Any exception is
        /// reduced to a warning and not rethrown, so callers carry on.
        /// </summary>
        private void SaveConfiguration()
        {
            try
            {
                using (var stream = new FileInfo(this.paths.GetPath(RootPathKind.Data, VersionedPath.Version3, "SympholightConfiguration.xml")).Open(FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    this.syConf.SaveToXml(stream);
                }
            }
            catch (Exception)
            {
                this.log.Warn("Failed to save device configuration.");
            }
        }

        /// <summary>
        /// Checks whether the challenge response nonce received from the device is valid.
        /// </summary>
        /// <param name="licenseLevel">License level.</param>
        /// <param name="hmac1">HMAC value.</param>
        /// <param name="hmac2">HMAC value.</param>
        /// <param name="hmac3">HMAC value.</param>
        /// <param name="hmac4">HMAC value.</param>
        /// <returns><see langword="true"/> if the right password was received from the other device and <see langword="false"/> otherwise.</returns>
        private bool CheckChallengeResponse(int licenseLevel, Int64 hmac1, Int64 hmac2, Int64 hmac3, Int64 hmac4)
        {
            // Same password refresh and fallback as in CreateHmac, so the verification and signing
            // sides always hash the same password bytes.
            if (this.password != this.syConf.Password)
            {
                try
                {
                    this.password = this.syConf.Password;
                    this.passwordBytes = Torverex.Base.Utils.Base64.Decode(this.password);
                }
                catch (Exception)
                {
                    this.passwordBytes = this.userAuthorization.GetPasswordHash(String.Empty);
                    this.password = this.syConf.Password = Convert.ToBase64String(this.passwordBytes);
                }
            }

            // Mirrors CreateHmac's layout, so a peer that hashed this nonce with the same password
            // and level produces identical values.
            var data = new byte[16 + 16 + 16 + this.passwordBytes.Length + 4];
            Buffer.BlockCopy(this.challengeResponse.ToByteArray(), 0, data, 0, 16);
            Buffer.BlockCopy(this.peer.Identifier.ToByteArray(), 0, data, 16, 16);
            Buffer.BlockCopy(this.syId.ToByteArray(), 0, data, 32, 16);
            Buffer.BlockCopy(this.passwordBytes, 0, data, 48, this.passwordBytes.Length);
            Buffer.BlockCopy(BitConverter.GetBytes(licenseLevel), 0, data, 48 + this.passwordBytes.Length, 4);

            Int64 i1;
            Int64 i2;
            Int64 i3;
            Int64 i4;
            lock (SympholightRemoteLicensingEntry.hashProvider)
            {
                SympholightRemoteLicensingEntry.hashProvider.ComputeHash(data);

                var hash = SympholightRemoteLicensingEntry.hashProvider.Hash;
                if (hash.Length != 32)
                {
                    // A digest of any other length counts as a failed check and leaves the
                    // challenge window open.
                    return false;
                }

                i1 = BitConverter.ToInt64(hash, 0);
                i2 = BitConverter.ToInt64(hash, 8);
                i3 = BitConverter.ToInt64(hash, 16);
                i4 = BitConverter.ToInt64(hash, 24);
            }
            // All four 64-bit parts must match, and the comparison stops at the first mismatch.
            var valid = i1 == hmac1 && i2 == hmac2 && i3 == hmac3 && i4 == hmac4;
            // long.MinValue / 2 + 10,000,000 lies far below the counter, so every later command
            // gets ChallengeResponseNonceInvalid until the next challenge. A failed check leaves
            // lastChallenge untouched, so retries remain possible within the 10 s.
            if (valid)
            {
                // Each challenge authorizes a single command.
                this.lastChallenge = long.MinValue / 2;
            }
            return valid;
        }

        /// <summary>
        /// Checks whether a current challenge response nonce received from the device is valid.
        /// </summary>
        /// <param name="hmac1">HMAC value.</param>
        /// <param name="hmac2">HMAC value.</param>
        /// <param name="hmac3">HMAC value.</param>
        /// <param name="hmac4">HMAC value.</param>
        /// <returns><see langword="true"/> if the right password was received from the other device and <see langword="false"/> otherwise.</returns>
        private bool CheckChallengeResponse(Int64 hmac1, Int64 hmac2, Int64 hmac3, Int64 hmac4)
        {
            // Same password refresh and fallback as the level overload and CreateHmac.
            if (this.password != this.syConf.Password)
            {
                try
                {
                    this.password = this.syConf.Password;
                    this.passwordBytes = Torverex.Base.Utils.Base64.Decode(this.password);
                }
                catch (Exception)
                {
                    this.passwordBytes = this.userAuthorization.GetPasswordHash(String.Empty);
                    this.password = this.syConf.Password = Convert.ToBase64String(this.passwordBytes);
                }
            }

            // No trailing level here, so the input is 48 + password-length bytes. Example: 80
            // bytes for a 32-byte password.
            var data = new byte[16 + 16 + 16 + this.passwordBytes.Length];
            Buffer.BlockCopy(this.challengeResponse.ToByteArray(), 0, data, 0, 16);
            Buffer.BlockCopy(this.peer.Identifier.ToByteArray(), 0, data, 16, 16);
            Buffer.BlockCopy(this.syId.ToByteArray(), 0, data, 32, 16);
            Buffer.BlockCopy(this.passwordBytes, 0, data, 48, this.passwordBytes.Length);

            Int64 i1;
            Int64 i2;
            Int64 i3;
            Int64 i4;
            lock (SympholightRemoteLicensingEntry.hashProvider)
            {
                SympholightRemoteLicensingEntry.hashProvider.ComputeHash(data);

                var hash = SympholightRemoteLicensingEntry.hashProvider.Hash;
                if (hash.Length != 32)
                {
                    return false;
                }

                i1 = BitConverter.ToInt64(hash, 0);
                i2 = BitConverter.ToInt64(hash, 8);
                i3 = BitConverter.ToInt64(hash, 16);
                i4 = BitConverter.ToInt64(hash, 24);
            }
            // Same four-part comparison and single-use window reset as the level overload.
            var valid = i1 == hmac1 && i2 == hmac2 && i3 == hmac3 && i4 == hmac4;
            if (valid)
            {
                // Each challenge authorizes a single command.
                this.lastChallenge = long.MinValue / 2;
            }
            return valid;
        }

        /// <summary>
        /// Passed as a method group to ExecuteSynchronized by the unload handler, which makes it
        /// the step that replaces the loaded show.
        /// </summary>
        private void CreateNewShow()
        {
            this.showFileManager.CreateNewShow(true);
        }

        public void RefreshSharedLicense()
        {
        }

        public void NotifyShareLicenseReleased()
        {
        }

        /// <summary>
        /// A reference comparison: true only while the licensing service reports this very entry as
        /// its current sharing source.
        /// </summary>
        public bool IsCurrentlySharingLicense => this.licensing.GetCurrentSharingSource() == this;
    }
}
