using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Sympholight.ActionPad.EditorLibrary.ViewModel;
using Sympholight.KeyboardShortcutManager;

namespace Sympholight.KeyboardShortcutConfiguration
{
    /// <summary>
    /// The keyboard shortcut configuration window: the commands of the <see cref="CommandRegistry"/>
    /// by category with their key gestures; the selected command's gestures are changed in the
    /// group box (add the gesture pressed in the box, remove the selected one). OK gives the changed
    /// commands their new gestures and reports them (<see cref="CommandRegistry.NotifyKeyboardShortcutChanged"/>);
    /// the main window then saves them to the user's key-gesture file.
    /// </summary>
    public partial class CommandProvider : Window
    {
        private static readonly Key[] ModifierKeyList = { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt, Key.LWin, Key.RWin };

        private readonly GroupBoxViewModel _groupBox = new GroupBoxViewModel();
        private readonly List<CommandItemViewModel> _items;
        private KeyGesture _pressedGesture;

        public CommandProvider()
        {
            InitializeComponent();

            // A command registered under several ids has one gesture list, so its rows stay alike.
            var gestures = new Dictionary<RoutedUICommand, List<KeyGesture>>();
            _items = CommandRegistry.Commands.Select(c => new CommandItemViewModel(c.Key, c.Value.Item1, c.Value.Item2,
                gestures.TryGetValue(c.Value.Item1, out var list) ? list : (gestures[c.Value.Item1] = c.Value.Item1.InputGestures.OfType<KeyGesture>().ToList()))).ToList();

            var view = new ListCollectionView(_items);
            view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(CommandItemViewModel.Category)));
            CommandList.ItemsSource = view;
            CommandGroupBox.DataContext = _groupBox;
        }

        private CommandItemViewModel SelectedItem => CommandList.SelectedItem as CommandItemViewModel;

        private void CommandListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = SelectedItem;
            _groupBox.IsEditable = item != null;
            _groupBox.CurrentId = item?.Id;
            _groupBox.CurrentCategory = item?.Category;
            _groupBox.CurrentItemText = item?.Name;
            _groupBox.CurrentImageIcon = item?.Info.IconSource;
            _groupBox.CurrentResourceElementIcon = item?.Info.ResourceKey == null ? null : TryFindResource(item.Info.ResourceKey) as UIElement;
            RefillShortcuts();
        }

        private void RefillShortcuts()
        {
            _groupBox.CurrentItemShortcuts.ReplaceRange((SelectedItem?.Gestures ?? new List<KeyGesture>())
                .Select(g => new ListBoxItemViewModel { Name = ShortcutUtils.GenerateDisplayString(g.Key, g.Modifiers) }));
        }

        /// <summary>
        /// The pressed keys become the gesture to add; a modifier alone waits for the key, and a
        /// letter or digit without Ctrl, Alt or Windows is no gesture.
        /// </summary>
        private void GestureBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (ModifierKeyList.Contains(key))
                return;

            try
            {
                _pressedGesture = new KeyGesture(key, Keyboard.Modifiers, ShortcutUtils.GenerateDisplayString(key, Keyboard.Modifiers));
            }
            catch (NotSupportedException)
            {
                _pressedGesture = null;
            }

            GestureBox.Text = _pressedGesture?.DisplayString;
        }

        private void AddClick(object sender, RoutedEventArgs e)
        {
            var item = SelectedItem;
            if (item == null || _pressedGesture == null || item.Gestures.Any(g => g.Key == _pressedGesture.Key && g.Modifiers == _pressedGesture.Modifiers))
                return;

            item.Gestures.Add(_pressedGesture);
            GesturesChanged(item);
        }

        private void RemoveClick(object sender, RoutedEventArgs e)
        {
            var item = SelectedItem;
            int index = _groupBox.CurrentItemShortcuts.IndexOf(_groupBox.CurrentSelectedShortcut);
            if (item == null || index < 0)
                return;

            item.Gestures.RemoveAt(index);
            GesturesChanged(item);
        }

        private void GesturesChanged(CommandItemViewModel item)
        {
            foreach (var row in _items.Where(i => i.Command == item.Command))
                row.NotifyGesturesChanged();
            RefillShortcuts();
        }

        /// <summary>
        /// Replaces the key gestures of each changed command (other input gestures stay, as
        /// <see cref="CommandRegistry.LoadKeyGestures"/> does) and reports the changed ids and commands.
        /// </summary>
        private void OkClick(object sender, RoutedEventArgs e)
        {
            var changed = _items.Where(i => !i.Gestures.Select(g => (g.Key, g.Modifiers))
                .SequenceEqual(i.Command.InputGestures.OfType<KeyGesture>().Select(g => (g.Key, g.Modifiers)))).ToList();

            foreach (var item in changed.GroupBy(i => i.Command).Select(g => g.First()))
            {
                var inputGestures = item.Command.InputGestures;
                for (int i = inputGestures.Count - 1; i >= 0; i--)
                {
                    if (inputGestures[i] is KeyGesture)
                        inputGestures.RemoveAt(i);
                }

                foreach (var gesture in item.Gestures)
                    inputGestures.Add(gesture);
            }

            CommandRegistry.NotifyKeyboardShortcutChanged(changed.Select(i => i.Id), changed.Select(i => i.Command).Distinct());
            DialogResult = true;
        }
    }
}
