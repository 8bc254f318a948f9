/*
 * View model for a preset playback event attribute. It keeps a local scene number and level that
 * the user edits, and PlayPreset sends that pair to the attribute. The level is stored as a byte
 * from 0 to 255 but exposed as a percentage from 0 to 100. Value formats the attribute's own
 * current values, not the local copies. When the runtime model reports a change to this attribute,
 * the device values overwrite the local ones. Descriptions offers two fixed choices: stop (scene
 * 0) and play all (scene 0xFFFF).
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Sympholight.Annotations;

namespace Sympholight.PropertyEditor.RdmModel
{
    public class RdmPresetPlaybackParameterVM : Properties.RdmPropertyBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Raw level byte, 0 to 255, as sent to the device.
        /// </summary>
        private byte _sceneLevel;
        private ushort _sceneNumber;
        private readonly RdmPresetPlaybackEventAttribute rdmAttribute;

        public RdmPresetPlaybackParameterVM(RdmPresetPlaybackEventAttribute rdmAttribute)
            : base(null, rdmAttribute)
        {
            if (rdmAttribute == null) throw new ArgumentNullException("rdmAttribute");

            this.rdmAttribute = rdmAttribute;

            // Fires for every attribute in the runtime model; the handler filters by reference.
            this.rdmAttribute.RdmRunTimeModel.RdmAttributeChanged +=
                this.Attribute_RdmRunTimeModel_RdmAttributeChanged;

            this.Descriptions = new ReadOnlyCollection<PresetDescription>(new[]
                {
                    PresetDescription.StopPlayback,
                    PresetDescription.PlayAll,
                });

            // The local copies start from the attribute's current values and stay independent
            // until PlayPreset or a model change.
            this._sceneLevel = this.RdmAttribute.SceneLevel;
            this._sceneNumber = this.RdmAttribute.SceneNumber;

            this.ParentTopologyElement.PropertyChanged += this.ParentTopologyElement_PropertyChanged;
        }

        public RdmPresetPlaybackEventAttribute RdmAttribute
        {
            get { return this.rdmAttribute; }
        }

        public ReadOnlyCollection<PresetDescription> Descriptions { get; private set; }

        public override Type ValueType
        {
            get { return typeof (RdmPresetPlaybackParameterVM); }
        }

        public RdmElement ParentElement
        {
            get { return this.RdmAttribute.Parent; }
        }

        public RdmTopologyElement ParentTopologyElement
        {
            get { return this.ParentElement.Parent; }
        }

        public override bool IsReadOnly
        {
            get { return this.ParentTopologyElement.IsConnected == false; }
        }

        /// <summary>
        /// Converts the byte to a percentage; 128 reads as about 50.196.
        /// </summary>
        public double SceneLevel
        {
            get { return this._sceneLevel*100.0/255.0; }
            set
            {
                // Converts the percentage back to the byte range and clamps to 0 to 255, so 120
                // becomes 255. Convert.ToByte rounds to the nearest value, with ties to even: 50
                // gives 127.5, which becomes 128. NaN passes both clamps and makes Convert.ToByte
                // throw.
                var ddbl = value*255/100;
                if (ddbl < 0)
                    ddbl = 0;
                if (ddbl > 255)
                    ddbl = 255;
                var newVal = Convert.ToByte(ddbl);

                // Raises a notification only when the rounded byte actually differs.
                if (newVal != this._sceneLevel)
                {
                    this._sceneLevel = newVal;
                    this.RaisePropertyChanged("SceneLevel");
                }
            }
        }

        public ushort SceneNumber
        {
            get { return this._sceneNumber; }
            set
            {
                if (this._sceneNumber != value)
                {
                    this._sceneNumber = value;
                    this.RaisePropertyChanged("SceneNumber");
                }
            }
        }

        public string Value
        {
            get { return this.ToString(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Scene 0 returns "Stop Playback" with no level. Scene 0xFFFF uses the PlayAll name, and
        /// other scenes read like "Scene 3". A level is then appended with at most one decimal:
        /// byte 128 gives "Play All 50.2%", and byte 255 gives "100%".
        /// </summary>
        public override string ToString()
        {
            string result;

            switch (this.RdmAttribute.SceneNumber)
            {
                case 0:
                    // StopPlayback
                    return "Stop Playback";
                case 0xFFFF:
                    // PlayAll
                    result = PresetDescription.PlayAll.Name;
                    break;
                default:
                    result = String.Format("Scene {0}", this.RdmAttribute.SceneNumber);
                    break;
            }

            var dLevel = this.RdmAttribute.SceneLevel*100.0/255.0;
            result += String.Format(" {0:0.#}%", dLevel);

            return result;
        }

        /// <summary>
        /// Sends the local edits, not the attribute's values. Value is raised again when the model
        /// reports the change.
        /// </summary>
        public void PlayPreset()
        {
            this.RdmAttribute.PlayPreset(this._sceneNumber, this._sceneLevel);
            this.RaisePropertyChanged("Value");
        }

        /// <summary>
        /// Reads the dispatcher once. With no dispatcher it raises synchronously. Otherwise it
        /// raises directly on the UI thread or queues the raise from other threads.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            var dispatcher = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.Dispatcher;
            if (handler != null && dispatcher == null)
                handler(this, new PropertyChangedEventArgs(propertyName));

            if (handler != null && dispatcher != null)
            {
                if (dispatcher.CheckAccess())
                    handler(this, new PropertyChangedEventArgs(propertyName));
                else
                    dispatcher.BeginInvoke((Action)(() => handler(this, new PropertyChangedEventArgs(propertyName))));
            }
        }

        /// <summary>
        /// Only Changed events for this attribute count. The level goes through the SceneLevel
        /// setter as a percentage, which rounds back to the same byte, so the local copy matches
        /// the device. Any unsent local edit is overwritten.
        /// </summary>
        private void Attribute_RdmRunTimeModel_RdmAttributeChanged(object sender,
                                                                   RdmModelAttributeChangedEventArgs e)
        {
            if (e.ModelElement == this.RdmAttribute &&
                e.EventType == RdmModelEventType.Changed)
            {
                this.SceneLevel = this.RdmAttribute.SceneLevel*100.0/255.0;
                this.SceneNumber = this.RdmAttribute.SceneNumber;
                this.RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Requests a refresh with a null target whenever the connection state, and so IsReadOnly,
        /// changes.
        /// </summary>
        private void ParentTopologyElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnected")
                this.RaisePropertyNeedsRefresh( null, true);
        }
    }

    /// <summary>
    /// Immutable scene id and display name used as a playback choice.
    /// </summary>
    public class PresetDescription
    {
        public static readonly PresetDescription StopPlayback = new PresetDescription(0, "Stop Playback");
        public static readonly PresetDescription PlayAll = new PresetDescription(0xFFFF, "Play All");

        private readonly ushort _sceneId;
        private readonly string _desc;

        internal PresetDescription(ushort sceneId, string desc)
        {
            this._sceneId = sceneId;
            this._desc = desc;
        }

        public ushort SceneId
        {
            get { return this._sceneId; }
        }

        public string Name
        {
            get { return this._desc; }
        }
    }
}
