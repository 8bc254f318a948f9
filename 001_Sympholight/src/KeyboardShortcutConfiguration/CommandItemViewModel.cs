using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Sympholight.ActionPad.EditorLibrary.ViewModel;
using Sympholight.KeyboardShortcutManager;

namespace Sympholight.KeyboardShortcutConfiguration
{
    /// <summary>
    /// One command of the <see cref="CommandRegistry"/> in the shortcut configuration window: its id,
    /// category and title (the name), and the key gestures being edited, one list shared by all
    /// rows of the same command.
    /// </summary>
    public class CommandItemViewModel : ListBoxItemViewModel
    {
        public CommandItemViewModel(string id, RoutedUICommand command, CommandInfo info, List<KeyGesture> gestures)
        {
            Id = id;
            Command = command;
            Info = info;
            Gestures = gestures;
            // The title its key (ShortcutTitles) names among the tool's texts, else the registry's
            // default title, the command's own text.
            string title = Loc.Get(info.ResourceKey);
            Name = title != info.ResourceKey ? title : command.Text;
        }

        public string Id { get; }

        public RoutedUICommand Command { get; }

        public CommandInfo Info { get; }

        public string Category => Info.Category;

        public List<KeyGesture> Gestures { get; }

        public string GesturesText => string.Join(", ", Gestures.Select(g => ShortcutUtils.GenerateDisplayString(g.Key, g.Modifiers)));

        public void NotifyGesturesChanged()
        {
            OnPropertyChanged(nameof(GesturesText));
        }
    }
}
