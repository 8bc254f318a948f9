/*
 * Specializes the device-configuration accessor for TimeZoneInfo values, so the editor offers only
 * the time zones supplied by the DateTimeProvider.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Torverex.Contracts.Internal.Devices;

using Sympholight.Commands;
using SympholightCore.AppConfiguration;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    public sealed class TimeZoneInfoPropertyDataAccessor :
        DeviceConfigurationPropertyDataAccessor<TimeZoneInfo>
    {
        private readonly DateTimeProvider _dateTimeProvider;

        public TimeZoneInfoPropertyDataAccessor
        (
            IDeviceConfiguration deviceConfiguration,
            PropertyDescriptor<TimeZoneInfo> descriptor,
            ICommandManager undoRedoManager,
            CommandManager.FocusDelegate setFocus,
            DateTimeProvider dateTimeProvider,
            String category = null
        )
            : base(
                  deviceConfiguration,
                  descriptor,
                  undoRedoManager,
                  setFocus,
                  category 
            )
        {
            // Kept only for StandardValues; the base class receives all other arguments.
            _dateTimeProvider = dateTimeProvider;
        }

        /// <summary>
        /// Restricts input to the entries of StandardValues.
        /// </summary>
        public override bool IsLimitedToStandardValues => true;

        /// <summary>
        /// Read from the provider each time the editor asks, so the list reflects whatever
        /// Timezones returns at that moment.
        /// </summary>
        public override IEnumerable StandardValues            
            => _dateTimeProvider.Timezones;
    }
}
