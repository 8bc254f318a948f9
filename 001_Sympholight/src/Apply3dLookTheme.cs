using System.Windows;

namespace Sympholight
{
    /// <summary>
    /// Gives a window opened from another window the application's look: the application's
    /// resource dictionaries are merged into the window's resources (once).
    /// </summary>
    internal static class Apply3dLookTheme
    {
        public static void ApplyTheme(ResourceDictionary resources)
        {
            var application = Application.Current;
            if (resources == null || application == null || resources.MergedDictionaries.Contains(application.Resources))
            {
                return;
            }

            resources.MergedDictionaries.Add(application.Resources);
        }
    }
}
