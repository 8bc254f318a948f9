/*
 * Presents one LayoutGroup to a property grid with full 3D effect-frame values: size, position and
 * rotation as X, Y, Z vectors, plus the name, ID and auto-size flag. Reads come directly from the
 * group's fields, and rotation is converted from radians to degrees. Writes never touch the group;
 * each records a ModifyLayoutGroupPropertyCommand that carries only the changed value. Group
 * events are turned into PropertyChanged notices under the proxy's names, and GetPropertyReadOnly
 * locks the three frame vectors while auto size is on. Dispose removes the event handlers.
 */
using System;
using System.ComponentModel;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Arrangement;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;
using Sympholight.Commands.Layouts;

namespace Sympholight.PropertyEditor.LayoutModel
{
    /// <summary>
    /// A proxy class mapping <see cref="LayoutGroup"/> implementations.
    /// </summary>
    public sealed class LayoutGroup3DProxy : INotifyPropertyChanged, IPropertyReadOnly, IDisposable
    {
        /// <summary>
        /// Degrees to radians, so 180 degrees becomes π.
        /// </summary>
        private static readonly double DegreeToRadFactor = Math.PI / 180;
        private static readonly double RadToDegreeFactor = 180 / Math.PI;

        /// <summary>
        /// The wrapped group is only read here, and every change goes through a command.
        /// </summary>
        private readonly LayoutGroup _layoutGroup;
        private readonly ICommandManager _commandManager;
        private readonly Sympholight.Commands.CommandManager.FocusDelegate _focusDelegate;
        private bool _disposed;

        /// <summary>
        /// Subscribing here keeps the proxy referenced by the group's events until Dispose
        /// unsubscribes.
        /// </summary>
        internal LayoutGroup3DProxy(LayoutGroup layoutGroup, ICommandManager commandManager,
            Sympholight.Commands.CommandManager.FocusDelegate focusDelegate)
        {
            _commandManager = commandManager;
            _focusDelegate = focusDelegate;

            _layoutGroup = layoutGroup;

            _layoutGroup.NameChanged += OnNameChanged;
            _layoutGroup.PropertyChanged += OnPropertyChanged;
        }

        public void Dispose()
        {
            ReleaseAllResources(true);
        }

        /// <summary>
        /// Only the first call does any work, and the group's handlers are removed only when
        /// releaseManaged is true, which Dispose always passes.
        /// </summary>
        private void ReleaseAllResources(bool releaseManaged)
        {
            if (!_disposed)
            {
                if (releaseManaged)
                {
                    _layoutGroup.PropertyChanged -= OnPropertyChanged;
                    _layoutGroup.NameChanged -= OnNameChanged;
                }
                _disposed = true;
            }
        }

        [Description("Gets or sets the name of the layout group.")]
        [DisplayName("Name")]
        [Category("Group Information")]
        public string Name
        {
            get { return _layoutGroup.Name; }
            set
            {
                // Only the name argument is set, and the position, size, rotation and other value
                // slots are null.
                var cmd = new ModifyLayoutGroupPropertyCommand(_layoutGroup.Layout.ID, _layoutGroup.ID,
                    _layoutGroup.Layout.Model, null, null, null, value, null, null, null,
                    _focusDelegate);
                // Recording the command is the setter's whole effect, and the grid sees the result
                // through NameChanged.
                _commandManager.RecordCommand(cmd);
            }
        }

        [Description("Shows the internal identifier of the layout group.")]
        [ReadOnly(true)]
        [Category("Group Information")]
        public Guid ID => _layoutGroup.ID;

        [Category("Group Effect Frame")]
        [DisplayName("Auto size")]
        [Description("Activate automaztic sizing of the effect frame.")]
        public bool IsAutoSize
        {
            get { return _layoutGroup.IsEffectFrameAutoSize; }
            set
            {
                // The flag goes into the last value slot before the focus delegate, and every
                // other slot is null.
                var cmd = new ModifyLayoutGroupPropertyCommand(_layoutGroup.Layout.ID, _layoutGroup.ID,
                    _layoutGroup.Layout.Model, null, null, null, null, null, null, value,
                    _focusDelegate);
                _commandManager.RecordCommand(cmd);
            }
        }

        [DisplayName("Size X,Y,Z")]
        [Category("Group Effect Frame")]
        [Description("Gets or sets the size of the layout group effect frame.")]
        public Vector3D Size
        {
            get
            {
                return new Vector3D(_layoutGroup.EffectFrameSizeX, _layoutGroup.EffectFrameSizeY,
                    _layoutGroup.EffectFrameSizeZ);
            }
            set
            {
                // All three axes are passed through, so a depth entered for Z is kept in the
                // command.
                var cmd = new ModifyLayoutGroupPropertyCommand(_layoutGroup.Layout.ID, _layoutGroup.ID,
                    _layoutGroup.Layout.Model, null, new Vector3D(value.X, value.Y, value.Z), null, null, null, null, null,
                    _focusDelegate);
                _commandManager.RecordCommand(cmd);
            }
        }

        [Description("Gets or sets the position of the layout group effect frame.")]
        [DisplayName("Position X,Y,Z")]
        [Category("Group Effect Frame")]
        public Vector3D Position
        {
            get
            {
                return new Vector3D(_layoutGroup.EffectFramePosX, _layoutGroup.EffectFramePosY,
                    _layoutGroup.EffectFramePosZ);
            }
            set
            {
                // Built component by component from value into a new Vector3D in the position
                // slot.
                var cmd = new ModifyLayoutGroupPropertyCommand(_layoutGroup.Layout.ID, _layoutGroup.ID,
                    _layoutGroup.Layout.Model, new Vector3D(value.X, value.Y, value.Z), null, null, null, null, null, null,
                    _focusDelegate);
                _commandManager.RecordCommand(cmd);
            }
        }

        [Description("Gets or sets the rotation of the layout group effect frame.")]
        [Category("Group Effect Frame")]
        [DisplayName("Rotation X,Y,Z")]
        public Vector3D Rotation
        {
            // Each axis is stored in radians and converted on its own, so (π/2, 0, π) reads as
            // (90, 0, 180).
            get { return new Vector3D(ToDegree(_layoutGroup.EffectFrameRotX), ToDegree(_layoutGroup.EffectFrameRotY), ToDegree(_layoutGroup.EffectFrameRotZ)); }
            set
            {
                // Each axis is converted back separately, so 30 degrees on X becomes about 0.5236
                // radians.
                var cmd = new ModifyLayoutGroupPropertyCommand(_layoutGroup.Layout.ID, _layoutGroup.ID,
                    _layoutGroup.Layout.Model, null, null, new Vector3D(ToRad(value.X), ToRad(value.Y), ToRad(value.Z)), null, null, null, null,
                    _focusDelegate);
                _commandManager.RecordCommand(cmd);
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Implementation of IPropertyReadOnly

        /// <summary>
        /// While IsAutoSize is true, Rotation, Position and Size report read-only. ID and every
        /// other name return false here, whatever their attributes say.
        /// </summary>
        public bool GetPropertyReadOnly(string propertyName)
        {
            if (propertyName == "Rotation" || propertyName == "Position" || propertyName == "Size")
            {
                return IsAutoSize;
            }
            return false;
        }

        #endregion
        /// <summary>
        /// Collapses the group's per-axis names into one notice per vector property. Senders that
        /// are not a LayoutGroup, and names not listed, are dropped.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is LayoutGroup)
            {
                if (e.PropertyName == "EffectFramePosX" || e.PropertyName == "EffectFramePosY" ||
                    e.PropertyName == "EffectFramePosZ")
                {
                    OnPropertyChanged("Position");
                }
                else if (e.PropertyName == "EffectFrameRotX" || e.PropertyName == "EffectFrameRotY" ||
                         e.PropertyName == "EffectFrameRotZ")
                {
                    OnPropertyChanged("Rotation");
                }
                else if (e.PropertyName == "EffectFrameSizeX" || e.PropertyName == "EffectFrameSizeY" ||
                         e.PropertyName == "EffectFrameSizeZ")
                {
                    OnPropertyChanged("Size");
                }
                else if (e.PropertyName == "IsEffectFrameAutoSize")
                {
                    // Auto size changes the read-only answer for the three vectors, so they are
                    // announced together with IsAutoSize.
                    OnPropertyChanged("IsAutoSize");
                    OnPropertyChanged("Rotation");
                    OnPropertyChanged("Position");
                    OnPropertyChanged("Size");
                }
            }
        }

        private static double ToRad(double angleInDegree)
        {
            // For example, ToRad(90) gives about 1.5708.
            return DegreeToRadFactor*angleInDegree;
        }

        private static double ToDegree(double angleInRad)
        {
            // For example, ToDegree(π) gives 180.
            return RadToDegreeFactor*angleInRad;
        }

        private void OnNameChanged(object sender, Torverex.Base.Utils.ValueChangedEventArgs<string> e)
        {
           // The value in e is ignored, and subscribers re-read Name.
           OnPropertyChanged("Name");
        }

        private void OnPropertyChanged(string name)
        {
            // Raised with this proxy as sender, and nothing happens when there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
