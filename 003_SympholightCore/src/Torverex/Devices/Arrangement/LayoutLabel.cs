using System;
using Torverex.Base.Data.Arrangement;
using Torverex.Scripting.Compatibility;

namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// A text label on a layout.
    /// </summary>
    public sealed class LayoutLabel : LayoutElement
    {
        public LayoutLabel(Layout layout, string text, string comment, double width, double height, Guid id, double posX, double posY, double posZ, double pan, double tilt, double roll)
            : base(layout, id, posX, posY, posZ, pan, tilt, roll)
        {
            Text = text;
            Comment = comment;
            Width = width;
            Height = height;
        }

        public string Text { get; set; }

        public string Comment { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Depth { get; set; }

        public double FontSize { get; set; }

        public string Font { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public ProPhotoColor ForegroundColor { get; set; }

        public ProPhotoColor BackgroundColor { get; set; }

        public FontStyle FontStyle { get; set; }

        public FontStretch FontStretch { get; set; }

        public FontWeight FontWeight { get; set; }
    }
}
