/*
 * Links a system device, looked up by ID in the system model, to a live DALI device through
 * ExternalDaliManager, and undoes that link by unmatching the same system device. Both directions
 * do nothing when the model is null, and execute also when no live device was given; a null
 * manager is skipped through the null-conditional call.
 */
using System;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using SympholightCore.DaliSL;

namespace Sympholight.Commands.Devices
{
    public class MatchDaliDevice : AbstractCommand
    {
        #region Private fields

        private readonly ExternalDaliManager externalDaliManager;
        private readonly ISystemModel systemModel;
        private readonly Guid systemDeviceId;
        private readonly ILiveDaliDevice liveDaliDevice;

        #endregion

        #region Constructors
        public MatchDaliDevice(ExternalDaliManager externalDaliManager, ISystemModel systemModel, Guid systemDeviceId, ILiveDaliDevice liveDaliDevice, CommandManager.FocusDelegate focus = null)
            : base (focus)
        {
            this.externalDaliManager = externalDaliManager;
            this.systemModel = systemModel;
            this.systemDeviceId = systemDeviceId;
            this.liveDaliDevice = liveDaliDevice;
        }
        #endregion

        #region ICommand overrides

        protected override void ExecuteCore()
        {
            if (this.systemModel != null && this.liveDaliDevice != null)
            {
                // The device is looked up on each run, so the match applies to the instance
                // currently holding this ID; a missing device is passed on as null.
                var systemDevice = this.systemModel.GetDevice(systemDeviceId);
                this.externalDaliManager?.MatchDevice(systemDevice, liveDaliDevice);
            }
        }

        protected override void UnExecuteCore()
        {
            if (this.systemModel != null)
            {
                var systemDevice = this.systemModel.GetDevice(systemDeviceId);
                this.externalDaliManager?.UnMatchDevice(systemDevice);
            }
        }
        #endregion
    }
}
