// Compile-only stand-in for Actipro's themes (ActiproSoftware.Windows.Themes): the theme manager,
// theme catalogs and resource keys. Themes are recorded per element; no theme resources are
// loaded.
using System.Windows;

namespace ActiproSoftware.Windows.Themes
{
    /// <summary>The application's current theme and the themes set on single elements.</summary>
    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.RegisterAttached(
            "Theme", typeof(string), typeof(ThemeManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        private static int _updateCount;

        public static string CurrentTheme { get; set; }

        public static bool AreNativeThemesEnabled { get; set; } = true;

        public static bool IsUpdating => _updateCount > 0;

        public static string GetTheme(DependencyObject obj) => (string)obj.GetValue(ThemeProperty) ?? CurrentTheme;

        public static void SetTheme(DependencyObject obj, string value) => obj.SetValue(ThemeProperty, value);

        public static void BeginUpdate()
        {
            _updateCount++;
        }

        public static void EndUpdate()
        {
            _updateCount--;
        }
    }

    /// <summary>A set of themes that can be registered with the theme manager.</summary>
    public abstract class ThemeCatalog
    {
    }

    /// <summary>The themes of the shared controls.</summary>
    public class ThemesOfficeThemeCatalog : ThemeCatalog
    {
    }

    /// <summary>The themes of the ribbon.</summary>
    public class RibbonThemeCatalog : ThemeCatalog
    {
    }

    /// <summary>The themes of the syntax editor.</summary>
    public class SyntaxEditorThemeCatalog : ThemeCatalog
    {
    }

    /// <summary>Registers a theme catalog once.</summary>
    public static class ThemeCatalogRegistrarBase<T> where T : ThemeCatalog, new()
    {
        public static bool IsRegistered { get; private set; }

        public static void Register()
        {
            IsRegistered = true;
        }
    }

    /// <summary>The names of the ribbon's themes.</summary>
    public static class RibbonThemeNames
    {
        public const string Office2016Black = "Office2016Black";
    }

    /// <summary>Keys of the theme's resources.</summary>
    public static class AssetResourceKeys
    {
        public static readonly ComponentResourceKey ControlForegroundNormalBrushKey = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ControlForegroundNormalBrushKey));
    }
}
