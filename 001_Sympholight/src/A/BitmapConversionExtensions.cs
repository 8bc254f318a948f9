/*
 * Converts images between GDI+ Bitmap and WPF BitmapImage by encoding each one into an in-memory
 * stream and decoding those bytes with the other framework, using PNG toward WPF and BMP back to
 * GDI+.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace A;

static class BitmapConversionExtensions {
    public static BitmapImage ToBitmapImage(this Bitmap bitmap) {
        using MemoryStream stream = new MemoryStream();
        bitmap.Save((System.IO.Stream)stream, ImageFormat.Png);
        stream.Position = OF.IQ(78151);

        BitmapImage result = new BitmapImage();
        result.BeginInit();
        result.StreamSource = (System.IO.Stream)stream;
        result.CacheOption = (BitmapCacheOption)OF.IQ(78155);
        result.EndInit();
        return result;
    }

    public static Bitmap ToBitmap(this BitmapImage bitmapImage) {
        using MemoryStream outStream = new MemoryStream();

        BmpBitmapEncoder enc = new BmpBitmapEncoder();
        enc.Frames.Add(BitmapFrame.Create(bitmapImage));
        enc.Save(outStream);
        Bitmap bitmap = new Bitmap(outStream);

        // A GDI+ bitmap built from a stream needs that stream kept open, but the using statement
        // disposes outStream on return, so the copy made here is the one that does not depend on
        // it.
        return new Bitmap(bitmap);
    }
}
