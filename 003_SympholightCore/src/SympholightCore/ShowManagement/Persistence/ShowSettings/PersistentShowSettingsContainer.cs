/*
 * Holds the show settings as a list written as Setting elements, under the fixed model key
 * ShowSettings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.ShowSettings
{
    [System.Serializable]
    public sealed class PersistentShowSettingsContainer : PersistentModel
    {
        [XmlArray]
        [XmlArrayItem("Setting")]
        public List<PersistentSettingKeyValuePair> Settings;

        public override string ModelDescription
        {
            get { return "ShowSettings"; }
        }
    }
}
