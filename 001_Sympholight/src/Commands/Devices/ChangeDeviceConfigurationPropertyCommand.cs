/*
 * Changes one typed property on a device configuration, with undo, and starts saving the
 * configuration after each write. Both the write and the save are gated on CanWrite, which is also
 * what CoreCanExecute and CoreCanUnExecute report.
 */
using Torverex.Contracts.Internal.Devices;

namespace Sympholight.Commands.Devices
{
    /// <summary>
    /// Provides a command for changing device configuration properties.
    /// </summary>
    public sealed class ChangeDeviceConfigurationPropertyCommand<TValueType> : AbstractCommand
    {
        public ChangeDeviceConfigurationPropertyCommand(IDeviceConfiguration deviceConfiguration, Torverex.Contracts.Internal.Devices.PropertyDescriptor<TValueType> descriptor, TValueType newValue, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this._deviceConfiguration = deviceConfiguration;
            this._descriptor = descriptor;
            this._newValue = newValue;
        }

        public override string GetUndoDescription()
        {
            // The undo and redo descriptions are identical, both built from the descriptor's
            // identifier.
            return "Change " + this._descriptor.Identifier;
        }

        public override string GetRedoDescription()
        {
            return "Change " + this._descriptor.Identifier;
        }

        protected override void ExecuteCore()
        {
            // The previous value is captured on every run, even when the write is then refused, so
            // a redo records the value current at that time.
            this._lastValue = this._deviceConfiguration.GetPropertyValue<TValueType>(this._descriptor);

            if (this._deviceConfiguration.CanWrite(this._descriptor))
            {
                this._deviceConfiguration.SetPropertyValue<TValueType>(this._descriptor, this._newValue);
                // Saving starts only after a successful write path; nothing is saved when CanWrite
                // is false.
                this._deviceConfiguration.StartSaveConfiguration();
            }
        }

        protected override void UnExecuteCore()
        {
            if (this._deviceConfiguration.CanWrite(this._descriptor))
            {
                this._deviceConfiguration.SetPropertyValue<TValueType>(this._descriptor, this._lastValue);
                this._deviceConfiguration.StartSaveConfiguration();
            }
        }

        protected override bool CoreCanExecute()
        {
            return this._deviceConfiguration.CanWrite(this._descriptor);
        }

        protected override bool CoreCanUnExecute()
        {
            return this.CoreCanExecute();
        }

        private readonly IDeviceConfiguration _deviceConfiguration;
        private readonly Torverex.Contracts.Internal.Devices.PropertyDescriptor<TValueType> _descriptor;
        private readonly TValueType _newValue;
        /// <summary>
        /// Holds default(TValueType) until ExecuteCore first runs, so UnExecuteCore relies on
        /// ExecuteCore having run.
        /// </summary>
        private TValueType _lastValue;
    }
}
