using System;
using System.Collections.ObjectModel;
using Torverex.Base.Utils;

namespace Torverex.Base.Data
{
    /// <summary>
    /// Named settings kept as text with the show; numbers are converted on the way in and out.
    /// </summary>
    public interface ISettingsContainer
    {
        event EventHandler<DictionaryChangedEventArgs<string, string>> ShowSettingChanged;

        ReadOnlyDictionary<string, string> ShowSettings { get; }

        void SaveSetting(string settingsName, string value);

        void SaveSetting(string settingsName, long value);

        void SaveSetting(string settingsName, double value);

        void SaveSetting(string settingsName, int value);

        /// <summary>
        /// False, with the fallback value, when the setting is missing (or does not convert).
        /// </summary>
        bool TryGetValue(string settingsName, out string value, string fallbackValue = "");

        bool TryGetValue(string settingsName, out long value, long fallbackValue = 0);

        bool TryGetValue(string settingsName, out double value, double fallbackValue = 0);

        bool TryGetValue(string settingsName, out int value, int fallbackValue = 0);

        void Clear();
    }
}
