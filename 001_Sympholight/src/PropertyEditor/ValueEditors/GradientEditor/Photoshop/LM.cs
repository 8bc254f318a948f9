using System;
using System.Collections.Generic;
using System.IO;
using A;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
    /// <summary>
    /// A colour stop of a custom-stops gradient: its colour, its location (0..4096) and the midpoint
    /// (percent of the way) to the next stop.
    /// </summary>
    internal sealed class LM
    {
        internal LM(BM color, Int32 location, Int32 midpoint)
        {
            Color = color ?? throw new ArgumentNullException("color");
            Location = location;
            Midpoint = midpoint;
        }

        public BM Color { get; }

        public Int32 Location { get; }

        public Int32 Midpoint { get; }

        /// <summary>
        /// A colour stop descriptor holds its type, location and midpoint, and its colour when the
        /// type is a user stop; foreground and background stops take the user's context colour.
        /// </summary>
        internal static LM Open(BinaryReader reader)
        {
            var item = GrdFile.ReadInt32(reader);
            var entryAt = reader.BaseStream.Position - 4;

            var attributes = new Dictionary<SM, Object>();
            for (var i = 0; i < item; i++)
            {
                var key = GrdFile.ReadTypeKey(reader);
                var obj = GrdFile.ReadValue(reader);
                try
                {
                    attributes.Add(key, obj);
                }
                catch (ArgumentException error)
                {
                    throw new FileFormatException(string.Format("Attribute already found in color stop descriptor at {0}", entryAt), error);
                }
            }

            if (!attributes.ContainsKey(SM.Type) || !(attributes[SM.Type] is KeyPair))
            {
                throw new FileFormatException(string.Format("No type descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(SM.Location))
            {
                throw new FileFormatException(string.Format("No location descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(SM.Midpoint))
            {
                throw new FileFormatException(string.Format("No midpoint descriptor found at {0}", entryAt));
            }

            BM color;
            var type = ((KeyPair)attributes[SM.Type]).Second;
            switch (type)
            {
                case SM.UserStop:
                    if (!attributes.ContainsKey(SM.Color))
                    {
                        throw new FileFormatException(string.Format("No color descriptor found at {0}", entryAt));
                    }
                    color = (BM)attributes[SM.Color];
                    break;

                case SM.ForegroundColor:
                    color = new ContextColor(ContextColor.ColorKind.Foreground);
                    break;

                case SM.BackgroundColor:
                    color = new ContextColor(ContextColor.ColorKind.Background);
                    break;

                default:
                    throw new NotSupportedException(string.Format("Unexpected color stop type {0} at {1}", type, entryAt));
            }

            return new LM(color, (Int32)attributes[SM.Location], (Int32)attributes[SM.Midpoint]);
        }
    }
}
