using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Torverex.Devices.Arrangement;
using Sympholight.Common.Utils;
using WaveEngine.Common.Graphics;
using LabelFontStyle = Torverex.Base.Data.Arrangement.FontStyle;
using LabelFontWeight = Torverex.Base.Data.Arrangement.FontWeight;
using LabelHorizontalAlignment = Torverex.Base.Data.Arrangement.HorizontalAlignment;
using LabelVerticalAlignment = Torverex.Base.Data.Arrangement.VerticalAlignment;

namespace Sympholight.Wave3D.Drawables
{
    /// <summary>
    /// Draws a layout label into the texture its 3D plane shows: the background colour, then the
    /// text in the label's font, size, style, weight and foreground colour, aligned as the label
    /// says. One pixel stands for one layout unit of the label's width and height.
    /// </summary>
    internal static class TextRenderer
    {
        public static Texture CreateText(LayoutLabel layoutLabel)
        {
            var texture = new Texture2D { Levels = 1, Faces = 1 };
            UpdateText(texture, layoutLabel);
            return texture;
        }

        public static void UpdateText(Texture texture, LayoutLabel layoutLabel)
        {
            int width = Math.Max(1, (int)Math.Ceiling(layoutLabel.Width));
            int height = Math.Max(1, (int)Math.Ceiling(layoutLabel.Height));

            var text = new FormattedText(layoutLabel.Text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(string.IsNullOrEmpty(layoutLabel.Font) ? SystemFonts.MessageFontFamily : new FontFamily(layoutLabel.Font),
                    (layoutLabel.FontStyle & LabelFontStyle.Italic) != 0 ? FontStyles.Italic : FontStyles.Normal,
                    layoutLabel.FontWeight == LabelFontWeight.Bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal),
                Math.Max(1.0, layoutLabel.FontSize), new SolidColorBrush(layoutLabel.ForegroundColor.ToColor()), 1.0)
            {
                MaxTextWidth = width,
                MaxTextHeight = height,
                TextAlignment = layoutLabel.HorizontalAlignment == LabelHorizontalAlignment.Right ? TextAlignment.Right
                    : layoutLabel.HorizontalAlignment == LabelHorizontalAlignment.Center ? TextAlignment.Center : TextAlignment.Left
            };
            var decorations = new TextDecorationCollection();
            if ((layoutLabel.FontStyle & LabelFontStyle.Underline) != 0)
                decorations.Add(TextDecorations.Underline);
            if ((layoutLabel.FontStyle & LabelFontStyle.Strikeout) != 0)
                decorations.Add(TextDecorations.Strikethrough);
            text.SetTextDecorations(decorations);

            double top = layoutLabel.VerticalAlignment == LabelVerticalAlignment.Bottom ? height - text.Height
                : layoutLabel.VerticalAlignment == LabelVerticalAlignment.Center ? (height - text.Height) / 2 : 0;

            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawRectangle(new SolidColorBrush(layoutLabel.BackgroundColor.ToColor()), null, new Rect(0, 0, width, height));
                context.DrawText(text, new Point(0, Math.Max(0, top)));
            }

            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var pixels = new byte[width * height * 4];
            bitmap.CopyPixels(pixels, width * 4, 0);

            var target = (Texture2D)texture;
            target.Width = width;
            target.Height = height;
            target.Format = WaveEngine.Common.Graphics.PixelFormat.B8G8R8A8;
            target.Data = new[] { new[] { pixels } };
        }
    }
}
