/*
 * Exposes one LayoutGroup to a property grid as a flat 2D view: the name, the ID, the auto-size
 * flag, and the effect-frame size, position and Z rotation. Getters read straight from the group.
 * Setters never write to the group; each wraps the new value in a ModifyLayoutGroupPropertyCommand
 * and records it with the command manager. The group's change events are passed on as
 * PropertyChanged events under this proxy's property names, so the grid updates once the group
 * itself changes. Dispose detaches those handlers again.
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
    public sealed class LayoutGroup2DProxy : INotifyPropertyChanged, IPropertyReadOnly, IDisposable
    {
        /// <summary>
        /// Factor from degrees to radians, so 90 degrees gives about 1.5708.
        /// </summary>
        private static readonly double DegreeToRadFactor = Math.PI / 180;
        private static readonly double RadToDegreeFactor = 180 / Math.PI;

        private readonly ICommandManager _commandManager;
        /// <summary>
        /// Passed unchanged into every command this proxy records.
        /// </summary>
        private readonly Sympholight.Commands.CommandManager.FocusDelegate _focusDelegate;

        private readonly LayoutGroup _layoutGroup;
        private readonly GroupDataFactory _groupDataFactory;
        private bool _disposed;

        /// <summary>
        /// Subscribing here keeps the proxy reachable from the group's event lists until Dispose
        /// unsubscribes.
        /// </summary>
        internal LayoutGroup2DProxy(LayoutGroup layoutGroup, ICommandManager commandManager,
            Sympholight.Commands.CommandManager.FocusDelegate focusDelegate, GroupDataFactory groupDataFactory)
        {
            _commandManager = commandManager;
            _focusDelegate = focusDelegate;

            _layoutGroup = layoutGroup;
            _groupDataFactory = groupDataFactory;

            _layoutGroup.NameChanged += OnNameChanged;
            _layoutGroup.PropertyChanged += OnPropertyChanged;
        }

        public void Dispose()
        {
            ReleaseAllResources(true);
        }

        /// <summary>
        /// _disposed makes repeated calls do nothing. The handlers are removed only when
        /// releaseManaged is true, and Dispose always passes true.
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

        [DisplayName("Name")]
        [Description("Gets or sets the name of the layout group.")]
        [Category("Group Information")]
        public string Name
        {
            get { return _layoutGroup.Name; }
            set
            {
                // The new name goes into the seventh argument. The position, size, rotation and
                // remaining value slots are left null.
                var cmd = new ModifyLayoutGroupPropertyCommand(_layoutGroup.Layout.ID, _layoutGroup.ID,
                    _layoutGroup.Layout.Model, null, null, null, value, null, null, null,
                    _focusDelegate);
                // The group is not changed here. The grid sees the new value only after the group
                // raises NameChanged and OnNameChanged relays it.
                _commandManager.RecordCommand(cmd);
            }
        }

        [Description("Shows the internal identifier of the layout group.")]
        [ReadOnly(true)]
        [Category("Group Information")]
        public Guid ID => _layoutGroup.ID;

        [DisplayName("Auto size")]
        [Category("Group Effect Frame")]
        [Description("Activate automaztic sizing of the effect frame.")]
        public bool IsAutoSize
        {
            get { return _layoutGroup.IsEffectFrameAutoSize; }
            set
            {
                var cmd = new ModifyLayoutGroupPropertyCommand(_layoutGroup.Layout.ID, _layoutGroup.ID,
                    _layoutGroup.Layout.Model, null, null, null, null, null, null, value,
                    _focusDelegate);
                _commandManager.RecordCommand(cmd);
            }
        }

        [DisplayName("Size X,Y")]
        [Category("Group Effect Frame")]
        [Description("Gets or sets the size of the layout group effect frame.")]
        public Vector2D Size
        {
            get
            {
                // Only X and Y are shown, so EffectFrameSizeZ is neither read nor editable through
                // this proxy.
                return new Vector2D(_layoutGroup.EffectFrameSizeX, _layoutGroup.EffectFrameSizeY);
            }
            set
            {
                // Z is fixed to 0, so a 2D size of (4, 2) is sent as Vector3D(4, 2, 0) and also
                // writes a zero depth.
                var cmd = new ModifyLayoutGroupPropertyCommand(_layoutGroup.Layout.ID, _layoutGroup.ID,
                    _layoutGroup.Layout.Model, null, new Vector3D(value.X, value.Y, 0), null, null, null, null, null,
                    _focusDelegate);
                _commandManager.RecordCommand(cmd);
            }
        }

        [DisplayName("Position X,Y")]
        [Description("Gets or sets the position of the layout group effect frame.")]
        [Category("Group Effect Frame")]
        public Vector2D Position
        {
            get
            {
                return new Vector2D(_layoutGroup.EffectFramePosX, _layoutGroup.EffectFramePosY);
            }
            set
            {
                // As with Size, the position is sent with Z set to 0.
                var cmd = new ModifyLayoutGroupPropertyCommand(_layoutGroup.Layout.ID, _layoutGroup.ID,
                    _layoutGroup.Layout.Model, new Vector3D(value.X, value.Y, 0), null, null, null, null, null, null,
                    _focusDelegate);
                _commandManager.RecordCommand(cmd);
            }
        }

        [Category("Group Effect Frame")]
        [Description("Gets or sets the z rotation of the layout group effect frame.")]
        [DisplayName("Angle")]
        public double Rotation
        {
            // The group stores radians, so a stored value of π reads back as 180.
            get { return ToDegree(_layoutGroup.EffectFrameRotZ); }
            set
            {
                // Only Z comes from the value, and X and Y go into the command as 0. For example,
                // 45 degrees becomes Vector3D(0, 0, about 0.7854).
                var cmd = new ModifyLayoutGroupPropertyCommand(_layoutGroup.Layout.ID, _layoutGroup.ID,
                    _layoutGroup.Layout.Model, null, null, new Vector3D(0, 0, ToRad(value)), null, null, null, null,
                    _focusDelegate);
                _commandManager.RecordCommand(cmd);
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Maps the group's per-axis property names onto this proxy's combined names, and any axis,
        /// Z included, raises the whole vector property. Events whose sender is not a LayoutGroup,
        /// and names not listed here, are ignored.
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
                    // GetPropertyReadOnly makes Rotation, Position and Size depend on auto size,
                    // so each of the three gets a change notice along with IsAutoSize.
                    OnPropertyChanged("IsAutoSize");
                    OnPropertyChanged("Rotation");
                    OnPropertyChanged("Position");
                    OnPropertyChanged("Size");
                }
            }
        }

        private static double ToRad(double angleInDegree)
        {
            return DegreeToRadFactor * angleInDegree;
        }

        private static double ToDegree(double angleInRad)
        {
            return RadToDegreeFactor * angleInRad;
        }

        private void OnNameChanged(object sender, Torverex.Base.Utils.ValueChangedEventArgs<string> e)
        {
            // The new name carried in e is not used, so listeners read it again through Name.
            OnPropertyChanged("Name");
        }

        private void OnPropertyChanged(string name)
        {
            // Does nothing when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region Implementation of IPropertyReadOnly

        /// <summary>
        /// The three effect-frame properties are read-only while auto size is on. Every other name,
        /// ID and unknown names included, returns false.
        /// </summary>
        public bool GetPropertyReadOnly(string propertyName)
        {
            if (propertyName == "Rotation" || propertyName == "Position" || propertyName == "Size")
                return IsAutoSize;

            return false;
        }

        #endregion
    }
}
