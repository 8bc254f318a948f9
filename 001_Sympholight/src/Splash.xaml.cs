/*
 * Holds one app-wide splash window that callers assign and then show or close; both calls do
 * nothing while no window is assigned.
 */
using System.Windows;

namespace Sympholight
{
    public static class Splasher
    {
        private static Window splsh;
        public static Window Splash
        {
            get
            {
                return splsh;
            }
            set
            {
                splsh = value;
            }
        }


        public static void ShowSplash()
        {
            Splash?.Show();
        }

        public static void CloseSplash()
        {
            if (Splash != null)
            {
                Splash.Close();

                (Splash as System.IDisposable)?.Dispose();
            }
        }
    }
}
