/*
 * Carries the ids and commands whose keyboard shortcuts changed, as passed to
 * CommandRegistry.NotifyKeyboardShortcutChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Sympholight.KeyboardShortcutManager
{
    public class KeyboardShortcutChangedEventArgs : EventArgs
    {
        readonly List<RoutedUICommand> _changedCommands = new List<RoutedUICommand>();
        readonly List<string> _changedIds = new List<string>();

        public KeyboardShortcutChangedEventArgs(IEnumerable<string> changedIds, IEnumerable<RoutedUICommand> changedCommands)
        {
            // Both inputs are copied into private lists, so later changes to the caller's
            // sequences do not show. A null input is treated as empty.
            if (changedIds != null)
                _changedIds.AddRange(changedIds);

            if (changedCommands != null)
                _changedCommands.AddRange(changedCommands);
        }

        public ReadOnlyCollection<string> ChangedIds
        {
            get
            {
                // A read-only view over the copied list, so handlers cannot alter what other
                // handlers see.
                return _changedIds.AsReadOnly();
            }
        }

        public ReadOnlyCollection<RoutedUICommand> ChangedCommands
        {
            get
            {
                return _changedCommands.AsReadOnly();
            }
        }
    }
}
