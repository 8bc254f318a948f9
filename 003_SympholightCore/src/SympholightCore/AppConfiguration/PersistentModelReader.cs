/*
 * Restores show settings from a version 1 PersistentShowSettingsContainer by writing each stored
 * identifier and value into the settings container given to the constructor. It declares the same
 * editable type, persistent type and version as PersistentModelWriter, so the data that writer
 * saves is what this reader accepts.
 */
using System;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.ShowSettings;

namespace SympholightCore.AppConfiguration
{
    /// <summary>
    /// Sympholight specific persistent model reader.
    /// </summary>
    public sealed class PersistentModelReader : IPersistentModelReader
    {
        #region Private Fields

        private readonly ISettingsContainer _showSettingsContainer;

        #endregion

        #region Constructor

        public PersistentModelReader(ISettingsContainer showSettingsContainer)
        {
            _showSettingsContainer = showSettingsContainer;
        }

        #endregion

        #region IPersistentModelReader Members

        /// <inheritdoc cref="IPersistentModelReader"/>
        public Type GetEditableModelType()
        {
            return typeof(ShowSettingsContainer);
        }

        /// <inheritdoc cref="IPersistentModelReader"/>
        public Type GetPersistentModelType()
        {
            return typeof (PersistentShowSettingsContainer);
        }

        /// <inheritdoc cref="IPersistentModelReader"/>
        public int GetPersistentModelVersion()
        {
            return 1;
        }

        /// <inheritdoc cref="IPersistentModelReader"/>
        public bool LoadFromPersistentModel(IPersistentModel persistentModel)
        {
            // A null model, any other type, or any version other than 1 is rejected with false
            // before anything is written.
            if (!(persistentModel is PersistentShowSettingsContainer) || persistentModel.Version != 1)
            {
                return false;
            }

            var persistentModelV1 = (PersistentShowSettingsContainer) persistentModel;
            // Pairs are written in stored order through SaveSetting; settings already in the
            // container but absent from this model are not removed by this method.
            foreach (var pair in persistentModelV1.Settings)
            {
                _showSettingsContainer.SaveSetting(pair.Identifier, pair.Value);
            }
            return true;
        }

        /// <inheritdoc cref="IPersistentModelReader"/>
        public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
        {
            // Updating follows the same path as loading, so the same type and version rules apply.
            return LoadFromPersistentModel(persistentModel);
        }

        #endregion
    }
}
