using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
  /// <summary>
  /// Provides access to device icons for specific devices.
  /// <para/>
  /// Icons need to be located in a resource subfolder "DeviceTypeIcons"
  /// which itself needs to reside in the same directory as this package resides.
  /// <para/>
  /// The icons may be any supported image format (e.g. *.png or *.bmp),
  /// but need to have a file basename of the identifier specified.
  /// </summary>
  /// <example>
  /// An icon for a "FooBar2000-Protocol" compliant device should reside in the
  /// "DeviceTypeIcons"-folder and may be called FooBar2000-Protocol.png
  /// </example>
  public static class DeviceIconProvider
  {
    public static readonly BitmapImage DefaultImage;

    private static readonly Dictionary<string, BitmapImage> _images;

    static DeviceIconProvider()
    {
      _images = new Dictionary<string, BitmapImage>();

      // DefaultImage stays null if the default resource cannot be read; callers must accept a null
      // icon.
      DefaultImage = null;

      try
      {
        DefaultImage = new BitmapImage(
          new Uri(ResourceNames.IMAGE_DEVICE_TYPE_DEFAULT));
      }
      catch (IOException)
      {
      }
    }

    public static BitmapImage GetIcon(string deviceTypeIdentifier)
    {
      BitmapImage deviceTypeImage;

      // Cache lookup by identifier; a null identifier makes the dictionary throw before the try
      // block.
      if (!_images.TryGetValue(deviceTypeIdentifier, out deviceTypeImage))
      {
        try
        {
          // The URI is built from the icon path prefix, the identifier and the extension; a
          // missing file falls back to the default.
          deviceTypeImage = new BitmapImage(
            new Uri(ResourceNames.IMAGE_DEVICE_TYPE_ICON_PATH
            + deviceTypeIdentifier
            + ResourceNames.IMAGE_DEVICE_TYPE_EXTENSION));
        }
        catch (Exception)
        {
          // Any failure, not only I/O, falls back to the default image, so a bad identifier never
          // throws here.
          deviceTypeImage = DefaultImage;
        }

        // Fallbacks are cached too, so a failing identifier is tried only once; a null default is
        // never stored and is retried on each call.
        if (deviceTypeImage != null)
        {
          // The dictionary is not locked, so calls are expected from one thread, such as the UI
          // thread.
          _images[deviceTypeIdentifier] = deviceTypeImage;
        }
      }

      return deviceTypeImage;
    }
  }
}
