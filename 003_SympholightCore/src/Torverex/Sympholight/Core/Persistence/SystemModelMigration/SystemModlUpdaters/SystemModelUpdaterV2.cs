/*
 * Migrates a persisted system model from version 1 to version 2 in place. Two night-mode values
 * stored as unknown root attributes are copied into the settings container under night-mode
 * channels. The level attributes of DALI ballast devices are rewritten from arc-logarithmic byte
 * values to percentages. Models of another type or version pass through unchanged.
 */
using Torverex.Base.Data;
using Torverex.Base.Persistence;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Persistence;
using Torverex.Devices.Configuration;
using Torverex.Scripting.Compatibility;
using SympholightCore.ScriptManagement;
using SympholightCore.ScriptManagement.OscScriptEditor;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace Torverex.Sympholight.Core.Persistence.SystemModelMigration.SystemModlUpdaters
{
    class SystemModelUpdaterV2 : IPersistentModelUpdater
    {
        private readonly ISettingsContainer m_SettingsContainer;

        public SystemModelUpdaterV2(ISettingsContainer settingsContainer)
        {
            m_SettingsContainer = settingsContainer;
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentSystemModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 1 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            PersistentSystemModel systemModelModel = previousModel as PersistentSystemModel;

            // Returns the input untouched if it is not a system model or is not at version 1,
            // matching the single version listed by GetSupportedPreviousVersions.
            if (systemModelModel == null || previousModel.Version != 1)
            {
                return previousModel;
            }

            systemModelModel.Version = 2;

            // Values are copied as they stand, and the entries stay in UnknownAttributes.
            foreach (var attr in systemModelModel.UnknownAttributes)
            {
                if (attr.Name.Equals("nightModeEnabled"))
                {
                    m_SettingsContainer.SaveSetting(PanelNightModeOscFunctions.NightModeEnabledChannel, attr.Value);
                }

                if (attr.Name.Equals("nightModeLevel"))
                {
                    m_SettingsContainer.SaveSetting(PanelNightModeOscFunctions.CurrentLevelChannel, attr.Value);
                }
            }

            foreach (var device in systemModelModel.Devices)
            {
                if (device.Type == "DALI Ballast")
                {
                    foreach (PersistentSystemModelAttribute attr in device.Attributes)
                    {
                        // These four single-level attributes are parsed as a byte and written back
                        // as an invariant-culture percentage string, so a decimal point is used
                        // whatever the machine's locale. A value that does not parse as a byte is
                        // not caught here, and the exception leaves UpdateModel.
                        if (attr.Name == Torverex.OldRenderEngine.Dali.DaliBallastType.AttributeMaxLevel.Identifier ||
                            attr.Name == Torverex.OldRenderEngine.Dali.DaliBallastType.AttributeMinLevel.Identifier ||
                            attr.Name == Torverex.OldRenderEngine.Dali.DaliBallastType.AttributePowerOnLevel.Identifier ||
                            attr.Name == Torverex.OldRenderEngine.Dali.DaliBallastType.AttributeSystemFailureLevel.Identifier)
                        {
                            double percentageValue = Torverex.Dali.DaliGeneric.ConvertArcLogarithmicByteToPercent(byte.Parse(attr.Value), true);
                            attr.Value = percentageValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }

                        if (attr.Name == Torverex.OldRenderEngine.Dali.DaliBallastType.AttributeSceneDefinition.Identifier)
                        {
                            // Scene definitions are slash-separated bytes. The output always has
                            // 16 converted fields plus a final -1, so 17 fields in all. Scenes
                            // missing from the input or failing to parse become -1. Example:
                            // "abc/12" gives -1, then the percent of 12, then fourteen more -1
                            // fields, then the closing -1.
                            string[] arcLogStringValues = attr.Value.Split('/');
                            string percentString = string.Empty;

                            for (int i = 0; i < 16; i++)
                            {
                                double value = -1;

                                if (i < arcLogStringValues.Length)
                                {
                                    try
                                    {
                                        value = Torverex.Dali.DaliGeneric.ConvertArcLogarithmicByteToPercent(byte.Parse(arcLogStringValues[i]), true);
                                    }
                                    catch (Exception) { }
                                }

                                percentString += value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/";
                            }

                            attr.Value = percentString + "-1";
                            // Moves on to this device's next attribute once the scene definition
                            // has been converted, so level attributes listed after it are still
                            // converted.
                            continue;
                        }
                    }
                }
            }

            return systemModelModel;
        }
    }
}
