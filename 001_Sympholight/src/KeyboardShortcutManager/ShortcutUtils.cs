/*
 * Builds the readable text shown for a key gesture, joining modifier names with a short label for
 * the key.
 */
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.KeyboardShortcutManager
{
    public static class ShortcutUtils
    {
        /// <summary>
        /// Maps keys whose enum names read poorly to short labels. Both Windows keys show as "WIN".
        /// </summary>
        private static readonly Dictionary<Key, string> keyDisplayMapping = new Dictionary<Key, string>()
        {
            { Key.OemSemicolon, ";" },
            { Key.OemQuotes, "'" },
            { Key.OemQuestion, "?" },
            { Key.OemPeriod, "." },
            { Key.OemPlus, "+" },
            { Key.OemPipe, "|" },
            { Key.OemOpenBrackets, "(" },
            { Key.OemMinus, "-" },
            { Key.OemComma, "," },
            { Key.OemCloseBrackets, ")" },
            { Key.OemBackslash, @"\" },
            { Key.OemTilde, "~" },
            { Key.DeadCharProcessed, "^" },
            { Key.Decimal, "." },
            { Key.Multiply, "*" },
            { Key.Divide, "/" },
            { Key.Subtract, "-" },
            { Key.Add, "+" },
            { Key.D0, "0" },
            { Key.D1, "1" },
            { Key.D2, "2" },
            { Key.D3, "3" },
            { Key.D4, "4" },
            { Key.D5, "5" },
            { Key.D6, "6" },
            { Key.D7, "7" },
            { Key.D8, "8" },
            { Key.D9, "9" },
            { Key.LWin, "WIN"},
            { Key.RWin, "WIN"},
        };

        public static string GetKeyDisplayString(Key key)
        {
            string val;
            // Keys not in the table fall back to the enum name, so Key.F5 gives "F5".
            if (!keyDisplayMapping.TryGetValue(key, out val))
                return key.ToString();
            return val;
        }

        public static string GenerateDisplayString(Key key, ModifierKeys modifiers)
        {
            // Splits the flags text of the modifiers, drops "None", shows "Control" as "CRTL" and
            // puts " + " after each name before the key. For example, Control|Shift with Key.D1
            // yields "Control, Shift" and then "CRTL + Shift + 1". ModifierKeys.None with Key.F5
            // gives just "F5".
            return modifiers.ToString().Split(',').Select(x => x.Trim()).Where(x => x != "None").Aggregate("", (i, v) => i + (v == "Control" ? "CRTL" : v) + " + ") + GetKeyDisplayString(key);
        }
    }
}
