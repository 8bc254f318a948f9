/*
 * Presents one engine instance's configuration as bindable properties and writes edited values
 * back to it. Each setting has up to three levels: Instance, Global and Default. The constructor
 * copies the engine instance list and selects the first entry. Selecting an instance fetches its
 * configuration object from the distributed lighting system, and ReadConfigurationValues then
 * fills every property from it. ApplyChanges sends the non-null Instance and Global values back.
 * The last argument of SetProperty is false for instance values and true for global ones. Default
 * values are only read, never written. All reads and writes share the current configuration
 * object, which is replaced each time another instance is selected.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.KeyValueStore;
using Sympholight.Common;

namespace Sympholight
{
    /// <summary>
    /// Every public setter goes through the base class's SetProperty. Properties named Default have
    /// private setters, so only ReadConfigurationValues assigns them.
    /// </summary>
    public class DistributedLightingSystemConfigurationViewModel : NotifyChangeBase
    {
        #region Backing fields

        /// <summary>
        /// Copy of the lighting system's engine instances, taken once in the constructor and not
        /// refreshed afterwards.
        /// </summary>
        private readonly ObservableCollection<IEngineInstanceId> _observableEngineInstances;
        /// <summary>
        /// Fixed option lists for the views. They are filled once in the constructor and exposed
        /// only through read-only wrappers.
        /// </summary>
        private readonly ObservableCollection<string> _logLevels = new ObservableCollection<string>();
        private readonly ObservableCollection<string> _renderTargets = new ObservableCollection<string>();
        private readonly ObservableCollection<string> _channelMergeMethods = new ObservableCollection<string>();

        private readonly IDistributedLightingSystem _distributedLightingSystem;
        private IEngineInstanceId _selectedEngineInstance;
        /// <summary>
        /// Configuration of the selected instance. Every use goes through ?., so reads and writes
        /// are skipped while it is null.
        /// </summary>
        private IEngineConfiguration _engineConfiguration;
        private string _instanceNameDefault;
        private string _instanceNameInstance;
        /// <summary>
        /// For every bool? and double? field, null means the setting has no value at that level,
        /// not false or zero.
        /// </summary>
        private bool? _isOpenClEnabledDefault;
        private bool? _isOpenClEnabledGlobal;
        private bool? _isOpenClEnabledInstance;
        private string _logLevelDefault;
        private string _logLevelGlobal;
        private string _logLevelInstance;
        private double? _frameRateGlobal;
        private double? _frameRateInstance;
        private double? _frameRateDefault;
        private bool? _isRenderingEnabledGlobal;
        private bool? _isRenderingEnabledInstance;
        private bool? _isRenderingEnabledDefault;
        private string _renderTargetGlobal;
        private string _renderTargetInstance;
        private string _renderTargetDefault;
        private string _channelMergeMethodGlobal;
        private string _channelMergeMethodDefault;
        private string _blacklistCardsInstance;
        private string _whitelistCardsInstance;
        private string _blacklistIpInstance;
        private string _whitelistIpInstance;

        #endregion

        #region Construction

        /// <summary>
        /// dls is kept for the object's lifetime, because each change of selection asks it for a
        /// fresh configuration.
        /// </summary>
        public DistributedLightingSystemConfigurationViewModel(IDistributedLightingSystem dls)
            : base(null)
        {
            if (dls == null)
                throw new ArgumentNullException("dls");

            this._distributedLightingSystem = dls;
            // The ObservableCollection constructor copies the items. Instances added to dls later
            // do not appear here.
            this._observableEngineInstances = new ObservableCollection<IEngineInstanceId>(dls.EngineInstances);
            // The assignment goes through the property rather than the field so the first
            // configuration is loaded at once. If the list is empty, FirstOrDefault returns null
            // and the setter ignores it. The configuration then stays null and the properties keep
            // their initial values.
            this.SelectedEngineInstance = this._observableEngineInstances.FirstOrDefault();

            // Entries are lowercased log4net level display names, listed in the order added here.
            this._logLevels.Add(log4net.Core.Level.Trace.DisplayName.ToLowerInvariant());
            this._logLevels.Add(log4net.Core.Level.Debug.DisplayName.ToLowerInvariant());
            this._logLevels.Add(log4net.Core.Level.Warn.DisplayName.ToLowerInvariant());
            this._logLevels.Add(log4net.Core.Level.Error.DisplayName.ToLowerInvariant());
            this._logLevels.Add(log4net.Core.Level.Fatal.DisplayName.ToLowerInvariant());

            // These strings are the choices offered for ChannelMergeMethodGlobal. ApplyChanges
            // looks a chosen string up in StringToMethodMapping, which throws KeyNotFoundException
            // for a string that is not a key there.
            this._channelMergeMethods.Add(ChannelMergeMethodConverter.DynamicPriorityBlending);
            this._channelMergeMethods.Add(ChannelMergeMethodConverter.HighestTakesPrecedence);
            this._channelMergeMethods.Add(ChannelMergeMethodConverter.LowestTakesPrecedence);
            this._channelMergeMethods.Add(ChannelMergeMethodConverter.StaticPriorityBlending);

            // The same applies here: ApplyChanges maps the chosen string back through
            // StringToTargetMapping.
            this._renderTargets.Add(RenderTargetConverter.LiveContent);
            this._renderTargets.Add(RenderTargetConverter.PreviewContent);
            this._renderTargets.Add(RenderTargetConverter.TestingContent);

            // The wrappers are created after the lists are filled, and views can only read them.
            this.LogLevels = new ReadOnlyObservableCollection<string>(this._logLevels);
            this.ChannelMergeMethods = new ReadOnlyObservableCollection<string>(this._channelMergeMethods);
            this.RenderTargets = new ReadOnlyObservableCollection<string>(this._renderTargets);
        }

        #endregion

        #region Internal logic

        /// <summary>
        /// Each GetPropertyValues call fills three ref slots in the order instance, global,
        /// default, and the results are copied into the matching properties. Every assignment goes
        /// through a property setter, so views are notified of each refreshed value.
        /// </summary>
        private void ReadConfigurationValues()
        {
            // These initial values are what the properties receive when the configuration is null
            // and the GetPropertyValues calls are skipped.
            string channelMergeMethodDefault = string.Empty;
            string channelMergeMethodGlobal = string.Empty;
            string channelMergeMethodInstance = string.Empty;
            string instanceNameInstance = string.Empty;
            bool? openClDefault = null;
            bool? openClGlobal = null;
            bool? openClInstance = null;
            string renderTargetDefault = string.Empty;
            string renderTargetGlobal = string.Empty;
            string renderTargetInstance = string.Empty;
            string logLevelDefault = string.Empty;
            string logLevelGlobal = string.Empty;
            string logLevelInstance = string.Empty;
            double? frameRateDefault = null;
            double? frameRateGlobal = null;
            double? frameRateInstance = null;
            bool? renderingEnabledDefault = null;
            bool? renderingEnabledGlobal = null;
            bool? renderingEnabledInstance = null;
            string blacklistCardsInstance = string.Empty;
            string whitelistCardsInstance = string.Empty;
            string blacklistIpInstance = string.Empty;
            string whitelistIpInstance = string.Empty;
            // Scratch ref targets for slots whose values are not displayed. They are shared and
            // overwritten across several calls.
            string keyInstanceName = null, keyEnetIpBlacklist = null, keyEnetIpWhitelist = null,
                keyEnetMacBlacklist = null, keyEnetMacWhitelist = null;

            // Only the instance slot is used. keyInstanceName receives both the global and the
            // default slot, so those results are discarded.
            this._engineConfiguration?.GetPropertyValues(EngineConfigurationProperties.InstanceNamePropertyIdentifier,
                ref instanceNameInstance, ref keyInstanceName, ref keyInstanceName);
            this.InstanceNameInstance = instanceNameInstance;
            // The default name shown is the selected instance's ToString text, not a stored value.
            this.InstanceNameDefault = this.SelectedEngineInstance?.ToString();

            this._engineConfiguration?.GetPropertyValues(EngineConfigurationProperties.MinimumLogLevelPropertyIdentifier,
                ref logLevelInstance, ref logLevelGlobal, ref logLevelDefault);

            this.LogLevelInstance = logLevelInstance;
            this.LogLevelGlobal = logLevelGlobal;
            this.LogLevelDefault = logLevelDefault;

            this._engineConfiguration?.GetPropertyValues(EngineConfigurationProperties.DisableOpenClPropertyIdentifier,
                ref openClInstance, ref openClGlobal, ref openClDefault);

            // The stored setting is a "disable" flag, so it is inverted for display while null
            // stays null. Example: a stored global value of true gives IsOpenClEnabledGlobal =
            // false.
            this.IsOpenClEnabledDefault = openClDefault == null ? (bool?)null : openClDefault == false;
            this.IsOpenClEnabledGlobal = openClGlobal == null ? (bool?)null : openClGlobal == false;
            this.IsOpenClEnabledInstance = openClInstance == null ? (bool?)null : openClInstance == false;

            this._engineConfiguration?.GetPropertyValues(EngineConfigurationProperties.RenderTargetPropertyIdentifier,
                ref renderTargetInstance, ref renderTargetGlobal, ref renderTargetDefault);

            // Stored values are RenderTarget member names. Enum.Parse turns a name into the enum
            // value, and the mapping turns that into the display string offered in RenderTargets.
            // A name that is not a member makes Enum.Parse throw ArgumentException.
            this.RenderTargetDefault = renderTargetDefault != null ? RenderTargetConverter.TargetToStringMapping[(RenderTarget)Enum.Parse(typeof(RenderTarget), renderTargetDefault)] : null;
            this.RenderTargetGlobal = renderTargetGlobal != null ? RenderTargetConverter.TargetToStringMapping[(RenderTarget)Enum.Parse(typeof(RenderTarget), renderTargetGlobal)] : null;
            this.RenderTargetInstance = renderTargetInstance != null ? RenderTargetConverter.TargetToStringMapping[(RenderTarget)Enum.Parse(typeof(RenderTarget), renderTargetInstance)] : null;

            this._engineConfiguration?.GetPropertyValues(EngineConfigurationProperties.ChannelMergeMethodPropertyIdentifier,
                ref channelMergeMethodInstance, ref channelMergeMethodGlobal, ref channelMergeMethodDefault);

            // Only the default and global slots are shown. channelMergeMethodInstance is read but
            // not assigned to any property, matching ApplyChanges, which writes this setting only
            // at global level.
            this.ChannelMergeMethodDefault = channelMergeMethodDefault != null ? ChannelMergeMethodConverter.MethodToStringMapping[(ChannelMergeMethod)Enum.Parse(typeof(ChannelMergeMethod), channelMergeMethodDefault)] : null;
            this.ChannelMergeMethodGlobal = channelMergeMethodGlobal != null ? ChannelMergeMethodConverter.MethodToStringMapping[(ChannelMergeMethod)Enum.Parse(typeof(ChannelMergeMethod), channelMergeMethodGlobal)] : null;

            this._engineConfiguration?.GetPropertyValues(EngineConfigurationProperties.FrameRatePropertyIdentifier,
                ref frameRateInstance, ref frameRateGlobal, ref frameRateDefault);

            // Frame rates are passed through unchanged, with no conversion or range check here.
            this.FrameRateDefault = frameRateDefault;
            this.FrameRateGlobal = frameRateGlobal;
            this.FrameRateInstance = frameRateInstance;

            this._engineConfiguration?.GetPropertyValues(EngineConfigurationProperties.DisableRenderingPropertyIdentifier,
               ref renderingEnabledInstance, ref renderingEnabledGlobal, ref renderingEnabledDefault);

            // Inverted like the OpenCL flag. Example: a stored instance value of false gives
            // IsRenderingEnabledInstance = true.
            this.IsRenderingEnabledDefault = renderingEnabledDefault == null ? (bool?)null : renderingEnabledDefault == false;
            this.IsRenderingEnabledGlobal = renderingEnabledGlobal == null ? (bool?)null : renderingEnabledGlobal == false;
            this.IsRenderingEnabledInstance = renderingEnabledInstance == null ? (bool?)null : renderingEnabledInstance == false;

            // For the four list settings only the instance slot is kept. The global and default
            // slots land in the key locals and are never used.
            this._engineConfiguration?.GetPropertyValues(EngineConfigurationProperties.EnetMacBlacklistPropertyIdentifier,
               ref blacklistCardsInstance, ref keyEnetMacWhitelist, ref keyEnetMacBlacklist);
            this.BlacklistCardsInstance = blacklistCardsInstance;
            this._engineConfiguration?.GetPropertyValues(EngineConfigurationProperties.EnetMacWhitelistPropertyIdentifier,
               ref whitelistCardsInstance, ref keyEnetMacBlacklist, ref keyEnetMacWhitelist);
            this.WhitelistCardsInstance = whitelistCardsInstance;
            this._engineConfiguration?.GetPropertyValues(EngineConfigurationProperties.EnetIpBlacklistPropertyIdentifier,
               ref blacklistIpInstance, ref keyEnetIpWhitelist, ref keyEnetIpBlacklist);
            this.BlacklistIpInstance = blacklistIpInstance;
            this._engineConfiguration?.GetPropertyValues(EngineConfigurationProperties.EnetIpWhitelistPropertyIdentifier,
               ref whitelistIpInstance, ref keyEnetIpBlacklist, ref keyEnetIpWhitelist);
            this.WhitelistIpInstance = whitelistIpInstance;
        }

        #endregion

        #region Public interface

        /// <summary>
        /// A null property means "leave this setting unchanged", so only non-null values are
        /// written. For each setting the instance value is written before the global one. Nothing
        /// is re-read afterwards, so the Default properties keep the values from the last
        /// selection. If a mapping lookup throws partway through, the writes already made in this
        /// call stay in place.
        /// </summary>
        public void ApplyChanges()
        {
            if (this.InstanceNameInstance != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.InstanceNamePropertyIdentifier, this.InstanceNameInstance, false);

            if (this.LogLevelInstance != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.MinimumLogLevelPropertyIdentifier, this.LogLevelInstance, false);

            if (this.LogLevelGlobal != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.MinimumLogLevelPropertyIdentifier, this.LogLevelGlobal, true);

            // Converted back to the stored "disable" form. Example: IsOpenClEnabledInstance = true
            // writes false.
            if (this.IsOpenClEnabledInstance != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.DisableOpenClPropertyIdentifier, this.IsOpenClEnabledInstance.Value == false, false);

            if (this.IsOpenClEnabledGlobal != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.DisableOpenClPropertyIdentifier, this.IsOpenClEnabledGlobal.Value == false, true);

            // The display string is mapped to a RenderTarget, and its ToString name is written.
            // That is the same member-name form that ReadConfigurationValues parses.
            if (this.RenderTargetInstance != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.RenderTargetPropertyIdentifier, RenderTargetConverter.StringToTargetMapping[this.RenderTargetInstance].ToString(), false);

            if (this.RenderTargetGlobal != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.RenderTargetPropertyIdentifier, RenderTargetConverter.StringToTargetMapping[this.RenderTargetGlobal].ToString(), true);

            // Only the global channel merge method is written; there is no instance property for
            // it.
            if (this.ChannelMergeMethodGlobal != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.ChannelMergeMethodPropertyIdentifier, ChannelMergeMethodConverter.StringToMethodMapping[this.ChannelMergeMethodGlobal].ToString(), true);

            // The frame rate is written as a double, unlike the enum settings, which are written
            // as strings.
            if (this.FrameRateInstance != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.FrameRatePropertyIdentifier, this.FrameRateInstance.Value, false);

            if (this.FrameRateGlobal != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.FrameRatePropertyIdentifier, this.FrameRateGlobal.Value, true);

            // Inverted again before writing. Example: IsRenderingEnabledGlobal = false writes
            // true.
            if (this.IsRenderingEnabledInstance != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.DisableRenderingPropertyIdentifier, this.IsRenderingEnabledInstance.Value == false, false);

            if (this.IsRenderingEnabledGlobal != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.DisableRenderingPropertyIdentifier, this.IsRenderingEnabledGlobal.Value == false, true);

            // List settings are written as the raw strings the user entered, with no parsing or
            // validation in this class.
            if (this.BlacklistCardsInstance != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.EnetMacBlacklistPropertyIdentifier, this.BlacklistCardsInstance, false);

            if (this.WhitelistCardsInstance != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.EnetMacWhitelistPropertyIdentifier, this.WhitelistCardsInstance, false);

            if (this.BlacklistIpInstance != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.EnetIpBlacklistPropertyIdentifier, this.BlacklistIpInstance, false);

            if (this.WhitelistIpInstance != null)
                this._engineConfiguration?.SetProperty(EngineConfigurationProperties.EnetIpWhitelistPropertyIdentifier, this.WhitelistIpInstance, false);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Each get returns a new read-only wrapper over the same copied collection.
        /// </summary>
        public ReadOnlyObservableCollection<IEngineInstanceId> EngineInstances
        {
            get { return new ReadOnlyObservableCollection<IEngineInstanceId>(this._observableEngineInstances); }
        }

        /// <summary>
        /// Null assignments are ignored, so once an instance is selected the selection cannot be
        /// cleared.
        /// </summary>
        public IEngineInstanceId SelectedEngineInstance
        {
            get { return this._selectedEngineInstance; }
            set
            {
                if (value != null)
                {
                    // The configuration is replaced before the field changes and before the values
                    // are re-read. Reassigning the current instance still fetches the
                    // configuration again and reloads every property, whatever SetProperty
                    // returns.
                    this._engineConfiguration = this._distributedLightingSystem.GetEngineConfiguration(value);
                    this.SetProperty(ref this._selectedEngineInstance, value);
                    this.ReadConfigurationValues();
                }
            }
        }

        public string InstanceNameInstance
        {
            get { return this._instanceNameInstance; }
            set { this.SetProperty(ref this._instanceNameInstance, value); }
        }

        /// <summary>
        /// Changed only by ReadConfigurationValues, as the selected instance's ToString text.
        /// </summary>
        public string InstanceNameDefault
        {
            get { return this._instanceNameDefault; }
            private set { this.SetProperty(ref this._instanceNameDefault, value); }
        }

        /// <summary>
        /// Assigned once in the constructor, and the list contents never change afterwards.
        /// </summary>
        public ReadOnlyObservableCollection<string> LogLevels { get; }

        public string LogLevelGlobal
        {
            get { return this._logLevelGlobal; }
            set { this.SetProperty(ref this._logLevelGlobal, value); }
        }

        public string LogLevelInstance
        {
            get { return this._logLevelInstance; }
            set { this.SetProperty(ref this._logLevelInstance, value); }
        }

        /// <summary>
        /// Holds the default slot from the last read and is refreshed only when an instance is
        /// selected.
        /// </summary>
        public string LogLevelDefault
        {
            get { return this._logLevelDefault; }
            private set { this.SetProperty(ref this._logLevelDefault, value); }
        }

        public bool? IsOpenClEnabledGlobal
        {
            get { return this._isOpenClEnabledGlobal; }
            set { this.SetProperty(ref this._isOpenClEnabledGlobal, value); }
        }

        public bool? IsOpenClEnabledInstance
        {
            get { return this._isOpenClEnabledInstance; }
            set { this.SetProperty(ref this._isOpenClEnabledInstance, value); }
        }

        /// <summary>
        /// Assigned only by ReadConfigurationValues, already converted from the stored "disable"
        /// form.
        /// </summary>
        public bool? IsOpenClEnabledDefault
        {
            get { return this._isOpenClEnabledDefault; }
            private set { this.SetProperty(ref this._isOpenClEnabledDefault, value); }
        }

        /// <summary>
        /// Holds the display strings from RenderTargetConverter. The render target properties are
        /// expected to hold one of these strings or null.
        /// </summary>
        public ReadOnlyObservableCollection<string> RenderTargets { get; }

        public string RenderTargetGlobal
        {
            get { return this._renderTargetGlobal; }
            set { this.SetProperty(ref this._renderTargetGlobal, value); }
        }

        public string RenderTargetInstance
        {
            get { return this._renderTargetInstance; }
            set { this.SetProperty(ref this._renderTargetInstance, value); }
        }

        /// <summary>
        /// Holds the display string mapped from the stored default, or null when there is no
        /// default value.
        /// </summary>
        public string RenderTargetDefault
        {
            get { return this._renderTargetDefault; }
            private set { this.SetProperty(ref this._renderTargetDefault, value); }
        }

        /// <summary>
        /// Holds the display strings from ChannelMergeMethodConverter, which
        /// ChannelMergeMethodGlobal is expected to match.
        /// </summary>
        public ReadOnlyObservableCollection<string> ChannelMergeMethods { get; }

        public string ChannelMergeMethodGlobal
        {
            get { return this._channelMergeMethodGlobal; }
            set { this.SetProperty(ref this._channelMergeMethodGlobal, value); }
        }

        public string ChannelMergeMethodDefault
        {
            get { return this._channelMergeMethodDefault; }
            private set { this.SetProperty(ref this._channelMergeMethodDefault, value); }
        }

        public double? FrameRateGlobal
        {
            get { return this._frameRateGlobal; }
            set { this.SetProperty(ref this._frameRateGlobal, value); }
        }

        public double? FrameRateInstance
        {
            get { return this._frameRateInstance; }
            set { this.SetProperty(ref this._frameRateInstance, value); }
        }

        /// <summary>
        /// Read-only to views, like the other Default values.
        /// </summary>
        public double? FrameRateDefault
        {
            get { return this._frameRateDefault; }
            private set { this.SetProperty(ref this._frameRateDefault, value); }
        }

        public bool? IsRenderingEnabledGlobal
        {
            get { return this._isRenderingEnabledGlobal; }
            set { this.SetProperty(ref this._isRenderingEnabledGlobal, value); }
        }

        public bool? IsRenderingEnabledInstance
        {
            get { return this._isRenderingEnabledInstance; }
            set { this.SetProperty(ref this._isRenderingEnabledInstance, value); }
        }

        /// <summary>
        /// Assigned only by ReadConfigurationValues, already converted from the stored "disable"
        /// form.
        /// </summary>
        public bool? IsRenderingEnabledDefault
        {
            get { return this._isRenderingEnabledDefault; }
            private set { this.SetProperty(ref this._isRenderingEnabledDefault, value); }
        }

        /// <summary>
        /// Only the instance level exists for this setting and the three list settings below it.
        /// </summary>
        public string BlacklistCardsInstance
        {
            get { return this._blacklistCardsInstance; }
            set { this.SetProperty(ref this._blacklistCardsInstance, value); }
        }

        public string WhitelistCardsInstance
        {
            get { return this._whitelistCardsInstance; }
            set { this.SetProperty(ref this._whitelistCardsInstance, value); }
        }

        public string BlacklistIpInstance
        {
            get { return this._blacklistIpInstance; }
            set { this.SetProperty(ref this._blacklistIpInstance, value); }
        }

        public string WhitelistIpInstance
        {
            get { return this._whitelistIpInstance; }
            set { this.SetProperty(ref this._whitelistIpInstance, value); }
        }

        #endregion
    }
}
