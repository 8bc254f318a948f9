/*
 * Upgrades a stored system model from version 1 to version 2 in place. Two known model-level
 * unknown attributes are copied into the project settings. For every generic DALI ballast, the
 * max, min, power-on and system-failure levels are rewritten from arc-logarithmic bytes to
 * percentages. The scene definition is rewritten as a fixed list of percentages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Base.Data;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Dali;
using Torverex.Devices.Configuration.Descriptors;
using SympholightCore.ShowManagement.Persistence.SystemModel;

namespace SympholightCore.ShowManagement.Persistence.Updaters
{
    internal class PersistentSystemModelUpdaterFromModel1To2 : IPersistentModelUpdater
    {
        private readonly ISettingsContainer m_Project;

        public PersistentSystemModelUpdaterFromModel1To2(ISettingsContainer project)
        {
            m_Project = project;
        }

        #region IPersistentModelUpdater Members

        public Type GetPersistentModelType()
        {
            return typeof(PersistentSystemModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int>() { 1 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            PersistentSystemModel model = previousModel as PersistentSystemModel;
            // A model of another type or version comes back unchanged, so this step can run on any
            // model in the upgrade chain.
            if (model == null || previousModel.Version != 1)
                return previousModel;

            // The model passed in is changed directly; the returned object is the same instance.
            model.Version = 2; // upgrade Version

            // A model with no attributes besides its own has no unknown attributes (null).
            foreach (var attr in model.UnknownAttributes ?? new System.Xml.XmlAttribute[0])
            {
                // Values are stored in the project as raw strings; no conversion takes place.
                if (attr.Name.Equals("AffectedMaxValue"))
                    m_Project.SaveSetting(ModelConstants.PRODUCT_PROJECT_FILE_DALI_AFFECTEDMAXVALUE, attr.Value);
                if (attr.Name.Equals("IndirectPowerLevelCommand_PercentMax"))
                    m_Project.SaveSetting(ModelConstants.PRODUCT_PROJECT_FILE_DALI_INDIRECTPOWERLEVEL, attr.Value);
            }

            foreach (var device in model.Devices)
            {
                // Only generic DALI ballasts are converted; other device types keep their
                // attributes as they are.
                if (device.Type == ModelConstants.DEVICE_TYPE_ID_DALI_BALLAST_GENERIC)
                {
                    foreach (var setting in device.Attributes)
                    {
                        if (setting.Name == DaliBallastType.AttributeMaxLevel.Identifier
                            || setting.Name == DaliBallastType.AttributeMinLevel.Identifier
                            || setting.Name == DaliBallastType.AttributePowerOnLevel.Identifier
                            || setting.Name == DaliBallastType.AttributeSystemFailureLevel.Identifier)
                        {
                            // Unlike the scene parsing below, nothing catches this: a value that
                            // is not a byte (0-255) makes byte.Parse throw out of UpdateModel.
                            var value = byte.Parse(setting.Value);
                            var percentage = DaliGeneric.ConvertArcLogarithmicByteToPercent(value, true);
                            setting.Value = percentage.ToString(CultureInfo.InvariantCulture);
                        }

                        if (setting.Name == DaliBallastType.AttributeSceneDefinition.Identifier)
                        {
                            // Always builds exactly 16 slash-separated entries. An entry missing
                            // from the input, or one that fails to parse as a byte, becomes -1.
                            var values = setting.Value.Split(new char[] { '/' });
                            var newValue = string.Empty;
                            for (int i = 0; i < 16; i++)
                            {
                                double percentage = -1;

                                if (i < values.Length)
                                {
                                    try
                                    {
                                        var bVal = Byte.Parse(values[i]);
                                        percentage = DaliGeneric.ConvertArcLogarithmicByteToPercent(bVal, true);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                               
                                // The invariant culture keeps '.' as the decimal mark, so the '/'
                                // separators are never confused with a locale's number format.
                                newValue += percentage.ToString(CultureInfo.InvariantCulture) + "/";
                            }
                            // The extra "-1" gives 17 fields in all. For example, "254/0" becomes
                            // "<254 as percent>/<0 as percent>/" followed by fourteen "-1/" and a
                            // final "-1".
                            setting.Value = newValue + "-1";
                            // Moves on to this device's next attribute after the scene definition,
                            // so any level attribute listed after it is still converted.
                            continue;
                        }
                    }
                }
            }

            return model;
        }

        #endregion
    }
}
