/*
 * Holds a command's category, its read-only default key gestures, and either an icon image or a
 * resource key, all fixed at construction because every setter is private.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;

namespace Sympholight.KeyboardShortcutManager {
  public class CommandInfo {
    public CommandInfo(string category, ReadOnlyCollection<KeyGesture> defaultShortcuts, ImageSource iconSource) {
      Category = category;

      DefaultShortcuts = defaultShortcuts;
      IconSource = iconSource;
    }

    /// <summary>
    /// Leaves IconSource null, so callers must fall back to ResourceKey; the first constructor does
    /// the reverse.
    /// </summary>
    public CommandInfo(string category, ReadOnlyCollection<KeyGesture> defaultShortcuts, string key) {
      Category = category;

      DefaultShortcuts = defaultShortcuts;
      ResourceKey = key;
    }

    public string Category { get; private set; }
    public ReadOnlyCollection<KeyGesture> DefaultShortcuts { get; private set; }
    public ImageSource IconSource { get; private set; }
    public string ResourceKey { get; private set; }
  }
}
