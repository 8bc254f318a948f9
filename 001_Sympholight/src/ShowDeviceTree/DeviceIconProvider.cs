using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace Sympholight.ShowDeviceTree
{
    /// <summary>
    /// Class that provides Device Icons
    /// </summary>
    public static class DeviceIconProvider
    {
        /// <summary>
        /// Default image
        /// </summary>
        public static readonly BitmapImage DefaultImage;

        /// <summary>
        /// Dictionary of device icons
        /// </summary>
        private static readonly Dictionary<string, BitmapImage> Icons = new Dictionary<string, BitmapImage>();

        /// <summary>
        /// Static constructor
        /// </summary>
        static DeviceIconProvider()
        {
            try
            {
                // If this load fails, DefaultImage stays null, and GetIcon can then return null
                // for unknown device types.
                DefaultImage = new BitmapImage(new Uri(@"/Images/NewDeviceIcons/Default.png", UriKind.Relative));
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// GetIcon method that serves the device icon.
        /// </summary>
        /// <param name="deviceTypeIdentifier"></param>
        /// <returns>BitmapImage</returns>
        public static BitmapImage GetIcon(String deviceTypeIdentifier)
        {
            BitmapImage image;
            // Each successful load is cached per identifier, so every device type is loaded only
            // once. A null identifier makes the lookup throw.
            if (!Icons.TryGetValue(deviceTypeIdentifier, out image))
            {
                try
                {
                    image = new BitmapImage(new Uri(@"/Images/NewDeviceIcons/" + deviceTypeIdentifier + @".png",
                        UriKind.Relative));
                }
                catch (Exception)
                {
                    image = DefaultImage; // this may be null
                }

                // A null fallback is not cached, so the load is tried again on the next call.
                if (image != null)
                {
                    Icons[deviceTypeIdentifier] = image;
                }
            }

            return image;
        }
    }
}
