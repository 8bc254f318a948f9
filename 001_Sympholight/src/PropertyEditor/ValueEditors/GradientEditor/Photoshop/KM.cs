using System;
using System.Collections.Generic;
using System.IO;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
    /// <summary>
    /// A colour of a colour book (a named colour of a Pantone book or the like): known only by its
    /// book and name, so it cannot be turned into a colour here.
    /// </summary>
    internal sealed class KM : BM
    {
        internal KM(String book, String name)
        {
            Book = book;
            Name = name;
        }

        public String Book { get; }

        public String Name { get; }

        public override String ToString()
        {
            return Name;
        }

        internal static KM Open(BinaryReader reader)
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
                    throw new FileFormatException(string.Format("Attribute already found in book color descriptor at {0}", entryAt), error);
                }
            }

            if (!attributes.ContainsKey(SM.Book))
            {
                throw new FileFormatException(string.Format("No book descriptor found at {0}", entryAt));
            }

            if (!attributes.ContainsKey(SM.Name))
            {
                throw new FileFormatException(string.Format("No name descriptor found at {0}", entryAt));
            }

            return new KM((String)attributes[SM.Book], (String)attributes[SM.Name]);
        }

        internal override Torverex.Scripting.Compatibility.ProPhotoColor ToColor()
        {
            throw new FeatureNotSupportedException("Colors of a color book are not supported.");
        }
    }
}
