/*
 * Keeps a static table of routed UI commands by id, each with its category, icon and the key
 * gestures it had when registered. LoadKeyGestures reads a saved XML file through
 * KeyboardShortcutSettings and replaces the key gestures on commands already registered.
 * SaveKeyGestures writes the current key gestures of every registered command back out. Commands
 * must be registered before loading, because file entries for unknown ids are dropped. Neither
 * method raises KeyboardShortcutChanged, so callers raise it themselves through
 * NotifyKeyboardShortcutChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;
using log4net;
using Sympholight.KeyboardShortcutManager.Model;

namespace Sympholight.KeyboardShortcutManager
{
    public static class CommandRegistry
    {
        static log4net.ILog _logger;

        static log4net.ILog _Logger
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => _logger ?? (_logger = log4net.LogManager.GetLogger(typeof(CommandRegistry)));
        }

        #region StaticMembers

        /// <summary>
        /// Keyed by id alone, not by category plus id, so an id taken under any category blocks
        /// later registrations. Item1 is the live command whose InputGestures LoadKeyGestures
        /// edits. Item2 keeps the category, the icon and the key gestures as they were at
        /// registration.
        /// </summary>
        static readonly Dictionary<string, Tuple<RoutedUICommand, CommandInfo>> _commands = new Dictionary<string, Tuple<RoutedUICommand, CommandInfo>>();

        public static Dictionary<string, Tuple<RoutedUICommand, CommandInfo>> Commands => _commands;
        
        #endregion

        #region Event

        public static event EventHandler<KeyboardShortcutChangedEventArgs> KeyboardShortcutChanged;

        #endregion

        #region PublicMembers

        /// <summary>
        /// Registers a custom command.
        /// </summary>
        /// <param name="category">The name of the category under which the command is assigned to.</param>
        /// <param name="id">The identifier of the command that is unique in the category.</param>
        /// <param name="command">One user interface command. </param>
        public static void RegisterCommand(string category, string id, RoutedUICommand command)
        {
            // A duplicate id is ignored silently, and the first command registered under it stays.
            if (Commands.ContainsKey(id))
                return;

            // ToList copies the command's key gestures, leaving out other gesture types. The
            // CommandInfo therefore keeps this registration-time set even after LoadKeyGestures
            // changes the command.
            Commands.Add(id, new Tuple<RoutedUICommand, CommandInfo>(command, new CommandInfo(category, new ReadOnlyCollection<KeyGesture>(command.InputGestures.OfType<KeyGesture>().ToList()), (ImageSource)null)));
        }

        /// <summary>
        /// Registers a custom command.
        /// </summary>
        /// <param name="category">The name of the category under which the command is assigned to.</param>
        /// <param name="id">The identifier of the command that is unique in the category.</param>
        /// <param name="command">One user interface command. </param>
        /// <param name="iconSource">Command icon.</param>
        public static void RegisterCommand(string category, string id, RoutedUICommand command, ImageSource iconSource)
        {
            if (Commands.ContainsKey(id))
                return;

            Commands.Add(id, new Tuple<RoutedUICommand, CommandInfo>(command, new CommandInfo(category, new ReadOnlyCollection<KeyGesture>(command.InputGestures.OfType<KeyGesture>().ToList()), iconSource)));
        }

        /// <summary>
        /// Registers a custom command.
        /// </summary>
        /// <param name="category">The name of the category under which the command is assigned to.</param>
        /// <param name="id">The identifier of the command that is unique in the category.</param>
        /// <param name="command">One user interface command. </param>
        /// <param name="key">Command icon key.</param>
        public static void RegisterCommand(string category, string id, RoutedUICommand command, string key)
        {
            if (Commands.ContainsKey(id))
                return;

            Commands.Add(id, new Tuple<RoutedUICommand, CommandInfo>(command, new CommandInfo(category, new ReadOnlyCollection<KeyGesture>(command.InputGestures.OfType<KeyGesture>().ToList()), key)));
        }

        #endregion

        #region InternalMembers

        public static void NotifyKeyboardShortcutChanged(IEnumerable<string> changedIds, IEnumerable<RoutedUICommand> changedCommands)
        {
            // The sender is null because the registry is static. The event args copy both
            // sequences.
            KeyboardShortcutChanged?.Invoke(null, new KeyboardShortcutChangedEventArgs(changedIds, changedCommands));
        }

        public static void LoadKeyGestures(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            // invalid file, don't load
            if (!File.Exists(fileName))
                return;

            try
            {
                KeyboardShortcutSettings keyboardShortcut;
                using (Stream stream = new FileInfo(fileName).OpenRead())
                {
                    // FromXml returns null instead of throwing on a malformed file, so such a file
                    // is skipped without the warning below.
                    keyboardShortcut = KeyboardShortcutSettings.FromXml(stream);
                }

                if (keyboardShortcut != null)
                {
                    foreach (CommandSettings commandSettings in keyboardShortcut.Commands)
                    {
                        Tuple<RoutedUICommand, CommandInfo> commandTuple;
                        // Entries with no ID, or with an ID that was never registered, are
                        // ignored. Registered commands absent from the file keep their current
                        // gestures.
                        if (!string.IsNullOrEmpty(commandSettings.ID) && Commands.TryGetValue(commandSettings.ID, out commandTuple))
                        {
                            List<KeyGesture> allConvertedGesture = new List<KeyGesture>();
                            // A null Shortcuts list yields no gestures, so, as with an empty list,
                            // the command loses all its key gestures.
                            if (commandSettings.Shortcuts != null)
                            {
                                // Each stored key and modifier pair becomes a KeyGesture labelled
                                // by ShortcutUtils, for example "CRTL + S".
                                allConvertedGesture.AddRange(commandSettings.Shortcuts.Select(s => new { xmlShortcut = s, displayString = ShortcutUtils.GenerateDisplayString(s.Key, s.Modifiers) }).Select(s => new KeyGesture(s.xmlShortcut.Key, s.xmlShortcut.Modifiers, s.displayString)));
                            }

                            // Walks backwards so that RemoveAt does not shift gestures not yet
                            // visited. Only KeyGesture entries are removed, so other gesture types
                            // survive.
                            for (int gestureIdx = commandTuple.Item1.InputGestures.Count - 1; gestureIdx >= 0; gestureIdx--)
                            {
                                if (commandTuple.Item1.InputGestures[gestureIdx] is KeyGesture)
                                {
                                    commandTuple.Item1.InputGestures.RemoveAt(gestureIdx);
                                }
                            }

                            for (int gestureIdx = 0; gestureIdx < allConvertedGesture.Count; gestureIdx++)
                            {
                                commandTuple.Item1.InputGestures.Add(allConvertedGesture[gestureIdx]);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Failures while opening the file or building a gesture end here. Commands handled
                // before the failure keep their new gestures.
                _Logger.Warn($"Error while loading keyboard shortcuts from {fileName}");
            }
        }

        public static void SaveKeyGestures(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            // Every registered command is written, including one with no key gestures, which gets
            // an empty Shortcuts list. Only key and modifiers are stored, and the display string
            // is rebuilt on load.
            KeyboardShortcutSettings keyboardShortcuts = new KeyboardShortcutSettings() { Commands = new List<CommandSettings>(Commands.Select(a => new CommandSettings { ID = a.Key, Shortcuts = new List<CommandShortcut>(a.Value.Item1.InputGestures.OfType<KeyGesture>().Select(b => new CommandShortcut() { Key = b.Key, Modifiers = b.Modifiers })) })) };

            try
            {
                // FileMode.Create overwrites an existing file.
                using (Stream writeStream = new FileInfo(fileName).Open(FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    keyboardShortcuts.SaveToXml(writeStream);
                }
            }
            catch (Exception)
            {
                _Logger.Warn($"Error while saving keyboard shortcuts in {fileName}");
            }
        }

        #endregion
    }
}
