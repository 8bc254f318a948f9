/*
 * Keeps show settings as string key/value pairs: typed values are turned into text when saved and
 * parsed back when read. Each SaveSetting overload compares the new text with the stored text.
 * Only when the key is new or the text differs does it write the entry, raise ShowSettingChanged
 * and then set IsDirty. Setting IsDirty stamps LastChange and raises IsDirtyChanged on a
 * false-to-true switch. Callers read the live dictionary through a read-only wrapper, and Reset
 * and Clear empty it without raising any event or touching the dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

using Torverex.Base.Data;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Base.Utils;
using Torverex.Scripting.Compatibility;

using Math = System.Math;

namespace SympholightCore.AppConfiguration
{
    public sealed class ShowSettingsContainer : ISettingsContainer, IEditableModel
    {
        private readonly Dictionary<string, string> _settings;
        /// <summary>
        /// Wraps _settings itself rather than a copy, so readers of ShowSettings see every later
        /// save or clear as it happens.
        /// </summary>
        private readonly ReadOnlyDictionary<string, string> _readOnlySettings;
        private bool _isDirty;
        private long _lastChange;
        private bool _modifiedDuringLoad;
        public event EventHandler<DictionaryChangedEventArgs<string, string>> ShowSettingChanged;
        public event EventHandler IsDirtyChanged;

        public ShowSettingsContainer()
        {
            _settings = new Dictionary<string, string>();
            _readOnlySettings = new ReadOnlyDictionary<string, string>(_settings);
        }

        public ReadOnlyDictionary<string, string> ShowSettings
        {
            get { return _readOnlySettings; }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                // Every dirty assignment refreshes the timestamp, even when the model is already
                // dirty, so LastChange tracks the latest edit rather than the first.
                if (value)
                {
                    LastChange = HighResolutionCounter.ClockMicroseconds;
                }

                // IsDirtyChanged is raised only on a real transition, so repeated edits while
                // dirty raise it once.
                if (_isDirty != value)
                {
                    _isDirty = value;
                    IsDirtyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public long LastChange
        {
            get { return _lastChange; }
            set
            {
                _lastChange = value;
                // Keeps the shared EditableModelCommon.LastChange at the newest stamp from any
                // model; an older value never moves it back.
                EditableModelCommon.LastChange = Math.Max(EditableModelCommon.LastChange, value);
            }
        }

        public bool ModifiedDuringLoad
        {
            get { return _modifiedDuringLoad; }
            set { _modifiedDuringLoad = value; }
        }

        public void SaveSetting(string settingsName, string value)
        {
            // Change detection is by exact string equality, so saving "a" over "a" raises nothing.
            if (TryGetValue(settingsName, out string oldValue))
            {
                if (!oldValue.Equals(value))
                {
                    _settings[settingsName] = value;
                    FireShowSettingChangedEvent(new DictionaryChangedEventArgs<string, string>(settingsName, oldValue, value));
                }
            }
            else
            {
                _settings.Add(settingsName, value);
                // A newly added key reports string.Empty as its old value, so handlers cannot tell
                // an added key from one that previously held an empty string.
                FireShowSettingChangedEvent(new DictionaryChangedEventArgs<string, string>(settingsName, string.Empty, value));
            }
        }

        public void SaveSetting(string settingsName, long value)
        {
            // Formats with the current culture, matching the current-culture long.TryParse used
            // when reading it back.
            var stringVal = value.ToString();
            if (TryGetValue(settingsName, out string oldValue))
            {
                if (!oldValue.Equals(stringVal))
                {
                    _settings[settingsName] = stringVal;
                    FireShowSettingChangedEvent(new DictionaryChangedEventArgs<string, string>(settingsName, oldValue, stringVal));
                }
            }
            else
            {
                _settings.Add(settingsName, stringVal);
                FireShowSettingChangedEvent(new DictionaryChangedEventArgs<string, string>(settingsName, string.Empty, stringVal));
            }
        }

        public void SaveSetting(string settingsName, double value)
        {
            // Stored in invariant form, so 1.5 becomes "1.5" under any culture; a stored "1.50"
            // would still count as changed and fire the event.
            var stringVal = value.ToString(CultureInfo.InvariantCulture);
            if (TryGetValue(settingsName, out string oldValue))
            {
                if (!oldValue.Equals(stringVal))
                {
                    _settings[settingsName] = stringVal;
                    FireShowSettingChangedEvent(new DictionaryChangedEventArgs<string, string>(settingsName, oldValue, stringVal));
                }
            }
            else
            {
                _settings.Add(settingsName, stringVal);
                FireShowSettingChangedEvent(new DictionaryChangedEventArgs<string, string>(settingsName, string.Empty, stringVal));
            }
        }

        public void SaveSetting(string settingsName, int value)
        {
            var stringVal = value.ToString(CultureInfo.InvariantCulture);
            if (TryGetValue(settingsName, out string oldValue))
            {
                if (!oldValue.Equals(stringVal))
                {
                    _settings[settingsName] = stringVal;
                    FireShowSettingChangedEvent(new DictionaryChangedEventArgs<string, string>(settingsName, oldValue, stringVal));
                }
            }
            else
            {
                _settings.Add(settingsName, stringVal);
                FireShowSettingChangedEvent(new DictionaryChangedEventArgs<string, string>(settingsName, string.Empty, stringVal));
            }
        }

        /// <summary>
        /// On a miss, value becomes fallbackValue and the method returns false; a null name makes
        /// Dictionary throw ArgumentNullException.
        /// </summary>
        public bool TryGetValue(string settingsName, out string value, string fallbackValue = "")
        {
            if (_settings.TryGetValue(settingsName, out value))
                return true;

            value = fallbackValue;
            return false;
        }

        public bool TryGetValue(string settingsName, out long value, long fallbackValue = 0)
        {
            // Dictionary stores everything as string
            if (_settings.TryGetValue(settingsName, out var strValue))
            {
                // Unparsable text also yields the fallback, but the key still exists, so false
                // here does not mean the setting is absent.
                if (long.TryParse(strValue, out value))
                    return true;
            }

            value = fallbackValue;
            return false;
        }

        public bool TryGetValue(string settingsName, out double value, double fallbackValue = 0)
        {
            // Dictionary stores everything as string
            if (_settings.TryGetValue(settingsName, out var strValue))
            {
                // Parses with the same invariant culture used when saving, and also accepts
                // exponents and invariant thousands separators, so "1,234.5" reads as 1234.5.
                if (double.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                    return true;
            }

            value = fallbackValue;
            return false;
        }

        public bool TryGetValue(string settingsName, out int value, int fallbackValue = 0)
        {
            // Dictionary stores everything as string
            if (_settings.TryGetValue(settingsName, out var strValue))
            {
                // A value saved as a double, such as "2.5", fails this parse and returns the
                // fallback instead of a truncated value.
                if (int.TryParse(strValue, out value))
                    return true;
            }

            value = fallbackValue;
            return false;
        }

        /// <summary>
        /// Empties the store silently: no ShowSettingChanged event, and IsDirty and LastChange stay
        /// as they were.
        /// </summary>
        public void Reset()
        {
            _settings.Clear();
        }

        public void Clear()
        {
            _settings.Clear();
        }

        private void FireShowSettingChangedEvent(DictionaryChangedEventArgs<string, string> e)
        {
            // Handlers run before IsDirty is set, so during the first change they still see
            // IsDirty as false.
            ShowSettingChanged?.Invoke(this, e);
            IsDirty = true;
        }

    }
}
