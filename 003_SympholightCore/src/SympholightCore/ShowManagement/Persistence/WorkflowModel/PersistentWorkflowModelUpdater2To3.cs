/*
 * Migrates a persisted workflow model from version 2 to version 3 in place. UpdateModel skips
 * anything that is not a version-2 workflow model, stamps version 3, then walks each block. Sound
 * player blocks gain an ignore-errors property set to true, and data-send blocks have their stored
 * client ID second part re-encrypted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using log4net;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    public sealed class PersistentWorkflowModelUpdater2To3 : IPersistentModelUpdater
    {
        /// <summary>
        /// This logger is only used to report a client ID that could not be re-encrypted.
        /// </summary>
        private readonly ILog Log = LogManager.GetLogger("PersistentWorkflowModelUpdater");

        public Type GetPersistentModelType()
        {
            return typeof(PersistentWorkflowModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 2 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            if (!(previousModel is PersistentWorkflowModel model) || previousModel.Version != 2)
                return previousModel;

            model.Version = 3;
            foreach (var block in model.Blocks)
            {
                if (block.Type == SoundPlayerBlock.Type.Identifier)
                {
                    var property = SoundPlayerBlock.IgnoreErrors;
                    // No DisplayName is set here, and Value is the text "True", so migrated sound
                    // players ignore errors by default.
                    var newProperty = new PersistentWorkflowProperty
                    {
                        ValueType = property.Type.ToString(),
                        Identifier = property.Identifier,
                        Value = bool.TrueString
                    };
                    block.Properties.Add(newProperty);
                }

                if (block.Type == KaaHiveDataSendBlock.Type.Identifier)
                {
                    foreach (var property in block.Properties)
                    {
                        if (property.Identifier == KaaHiveDataSendBlock.ClientId2ndPart.Identifier)
                        {
                            // The stored value is Base64 text: it is decoded, decrypted with the
                            // key, encrypted again with the IV and salt, and re-encoded to Base64.
                            try
                            {
                                var unencriptedValue = Security.Decrypt(Convert.FromBase64String(property.Value), KaaHiveClientIdKeys.Key);
                                property.Value = Convert.ToBase64String(Security.EncryptNew(unencriptedValue, KaaHiveClientIdKeys.IV, KaaHiveClientIdKeys.Salt));
                            }
                            catch (Exception)
                            {
                                Log.Error($"Error in decrypting/encrypting KA client ID 2nd part for block '{block.DisplayName ?? KaaHiveDataSendBlock.Type.DisplayName}'. Due to this block is not 100% configured.");
                                // Any failure, such as a null or non-Base64 value, clears the
                                // value and logs the block's display name or else the type's name,
                                // while the rest of the migration keeps running.
                                property.Value = null;
                            }
                        }
                    }
                }
            }

            return model;
        }
    }
}
