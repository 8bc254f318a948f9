/*
 * Event argument types for RDM views: one carries a category and value pair, one carries bool
 * settings keyed by status, patch status and active status filter values, and one carries search
 * text. All values are set through the constructors, and only ActiveFilterSetting can be changed
 * afterwards.
 */
using System;
using System.Collections.Concurrent;
using Torverex.Devices.Rdm.Enum;
using Sympholight.Rdm.Enum;
using System.Collections.ObjectModel;

// ReSharper disable once CheckNamespace
namespace Sympholight.Rdm
{
    internal sealed class UpdatedUIDInfoEventArgs : EventArgs
    {
        #region - Constructors -

        public UpdatedUIDInfoEventArgs(string category, string value)
        {
            this.Category = category;
            this.Value = value;
        }

        #endregion

        #region - Properties -

        public string Category { get; }

        public string Value { get; }

        #endregion
    }

    /// <summary>
    /// Each dictionary maps a filter value to a bool; the read-only wrappers keep entries from
    /// being added or removed through these properties.
    /// </summary>
    internal sealed class UpdatedRdmInfoFilterStatusEventArgs : EventArgs
    {
        #region - Constructors -

        public UpdatedRdmInfoFilterStatusEventArgs(ReadOnlyDictionary<RdmFilterStatusType, bool> statusFilterSettings,
            ReadOnlyDictionary<RdmFilterPatchStatusType, bool> patchStatusFilterSetting,
            ReadOnlyDictionary<RdmFilterActiveStatusType, bool> activeFilterSettings)
        {
            this.StatusFilterSettings = statusFilterSettings;
            this.PatchStatusFilterSetting = patchStatusFilterSetting;
            this.ActiveFilterSetting = activeFilterSettings;
        }

        #endregion

        #region - Properties -

        public ReadOnlyDictionary<RdmFilterStatusType, bool> StatusFilterSettings { get; }

        public ReadOnlyDictionary<RdmFilterPatchStatusType, bool> PatchStatusFilterSetting { get; }

        /// <summary>
        /// Unlike the other two, this dictionary has a public setter, so a handler can replace it
        /// after the event is raised.
        /// </summary>
        public ReadOnlyDictionary<RdmFilterActiveStatusType, bool> ActiveFilterSetting { get; set; }

        #endregion
    }

    internal sealed class UpdatedRdmInfoFilterEventArgs : EventArgs
    {
        #region - Constructors -
        public UpdatedRdmInfoFilterEventArgs(string searchText)
        {
            this.SearchText = searchText;
        }

        #endregion

        #region - Properties -

        public string SearchText { get; }

        #endregion
    }
}
