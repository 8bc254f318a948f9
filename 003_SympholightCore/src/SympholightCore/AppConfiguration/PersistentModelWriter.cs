/*
 * Captures the current show settings as a version 1 PersistentShowSettingsContainer, the
 * counterpart that PersistentModelReader loads. Each key and value in the settings container
 * becomes one PersistentSettingKeyValuePair.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.ShowSettings;

namespace SympholightCore.AppConfiguration
{
    /// <summary>
    /// Sympholight specific persistent model  writer.
    /// </summary>
    public sealed class PersistentModelWriter : IPersistentModelWriter
    {
        #region Private Fields

        private readonly ISettingsContainer _showSettingsContainer;

        #endregion

        #region Constructor

        public PersistentModelWriter(ISettingsContainer showSettingsContainer)
        {
            _showSettingsContainer = showSettingsContainer;
        }

        #endregion

        #region IPersistentModelWriter Members

        /// <inheritdoc cref="IPersistentModelWriter"/>
        public Type GetEditableModelType()
        {
            return typeof(ShowSettingsContainer);
        }

        /// <inheritdoc cref="IPersistentModelWriter"/>
        public Type GetPersistentModelType()
        {
            return typeof(PersistentShowSettingsContainer);
        }

        /// <inheritdoc cref="IPersistentModelWriter"/>
        public int GetPersistentModelVersion()
        {
            return 1;
        }

        /// <inheritdoc cref="IPersistentModelWriter"/>
        public IPersistentModel SaveToPersistentModel()
        {
            // Copies every entry into a new list, so the returned model holds its own list of
            // pairs; an empty container gives an empty list rather than null.
            var settingProxies = new List<PersistentSettingKeyValuePair>();
            foreach (var settingPair in _showSettingsContainer.ShowSettings)
            {
                settingProxies.Add(new PersistentSettingKeyValuePair { Identifier = settingPair.Key, Value = settingPair.Value });
            }
            // The version comes from GetPersistentModelVersion, so it stays at 1, the only version
            // the reader accepts.
            return new PersistentShowSettingsContainer { Version = GetPersistentModelVersion(), Settings = settingProxies };
        }

        #endregion
    }
}
