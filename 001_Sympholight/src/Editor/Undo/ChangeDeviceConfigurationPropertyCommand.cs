/*
 * Generic undoable command that writes one typed property of a DeviceConfiguration and starts
 * saving the configuration after each write; undo writes back the value read just before execute.
 */
using Sympholight.Undo;
using SympholightCore.Common.Devices;

namespace Sympholight.Editor.Undo
{
    /// <summary>
    /// ChangeDeviceConfigurationPropertyCommand a concrete ICommand object.
    /// </summary>
    /// <typeparam name="TValueType">The type of the property value.</typeparam>
    public sealed class ChangeDeviceConfigurationPropertyCommand<TValueType> : AbstractCommand
    {
        /// <summary>
        /// Held by reference, not looked up again, so undo acts on the same object that execute
        /// changed.
        /// </summary>
        private readonly DeviceConfiguration _deviceConfiguration;
        private readonly PropertyDescriptor<TValueType> _propertyDescriptor;
        private readonly TValueType _newValue;

        private TValueType _oldValue;

        /// <summary>
        /// Initializes a new instance of the ChangeDeviceConfigurationPropertyCommand class.
        /// </summary>
        /// <param name="deviceConfiguration">The device configuration.</param>
        /// <param name="descriptor">The descriptor.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="focus">The focus.</param>
        public ChangeDeviceConfigurationPropertyCommand(DeviceConfiguration deviceConfiguration, PropertyDescriptor<TValueType> descriptor, TValueType newValue, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _deviceConfiguration = deviceConfiguration;
            _propertyDescriptor = descriptor;
            _newValue = newValue;
        }

        protected override void ExecuteCore()
        {
            // The old value is read before the writability check, so it is captured even when the
            // write is then skipped.
            _oldValue = _deviceConfiguration.GetPropertyValue(_propertyDescriptor);

            // A non-writable property makes execute and undo silent no-ops; CoreCanExecute and
            // CoreCanUnExecute report the same check.
            if (_deviceConfiguration.CanWrite(_propertyDescriptor))
            {
                _deviceConfiguration.SetPropertyValue(_propertyDescriptor, _newValue);
                // A save is started after each successful write, on both execute and undo, so each
                // change in either direction triggers one.
                _deviceConfiguration.StartSaveConfiguration();
            }
        }

        protected override void UnExecuteCore()
        {
            if (_deviceConfiguration.CanWrite(_propertyDescriptor))
            {
                _deviceConfiguration.SetPropertyValue(_propertyDescriptor, _oldValue);
                _deviceConfiguration.StartSaveConfiguration();
            }
        }

        protected override bool CoreCanExecute()
        {
            return _deviceConfiguration.CanWrite(_propertyDescriptor);
        }

        protected override bool CoreCanUnExecute()
        {
            return CoreCanExecute();
        }

        /// <summary>
        /// The undo and redo texts both name the descriptor's Identifier.
        /// </summary>
        public override string GetUndoDescription()
        {
            return "Changing property " + _propertyDescriptor.Identifier;
        }

        public override string GetRedoDescription()
        {
            return "Changing property " + _propertyDescriptor.Identifier;
        }
    }
}
