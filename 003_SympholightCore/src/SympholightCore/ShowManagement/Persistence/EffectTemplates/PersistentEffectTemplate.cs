using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.EffectTemplates
{
    /// <summary>
    /// Represents a serialized form of a <see cref="PreviewedEffectTemplate"/>, which can be written to an XML stream or
    /// read from an XML stream.
    /// </summary>
    [Serializable]
    [XmlRoot("SympholightEffectTemplate")]
    public sealed class PersistentEffectTemplate
    {
        #region Instance Fields

        /// <summary>
        /// Represents a list of Animation IDs that are included in the template.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("ID")]
        public List<Guid> Animations;

        /// <summary>
        /// Represents a base64-encoded PNG representing the icon for the template.
        /// </summary>
        [XmlElement]
        public string IconData;

        /// <summary>
        /// Represents the length in milliseconds of the template.
        /// </summary>
        [XmlAttribute]
        public long Length;

        /// <summary>
        /// Represents a collection of models used to preview the template.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Model")]
        public List<PersistentModel> Models;

        /// <summary>
        /// Represents the name of the effect template.
        /// </summary>
        [XmlAttribute]
        public string Name;

        /// <summary>
        /// The ID of the effect template.
        /// </summary>
        [XmlAttribute]
        public Guid Id;

        /// <summary>
        /// Represents a (possibly unspecified) ID of an effect that the editor should present on top of the
        /// template for editing purposes.  A Guid of all zeroes indicates that this attribute should be ignored.
        /// </summary>
        [XmlAttribute]
        public Guid RootEffect;

        /// <summary>
        /// Represents a (possibly unspecified) type of an effect that the editor should present on top of the template
        /// for editing purposes.  This is used to create an instance of the effect if the root effect ID is specified
        /// but the root effect doesn't exist in the template.
        /// </summary>
        [XmlAttribute]
        public string RootEffectType;

        /// <summary>
        /// Represents the version number of the file format for this effect template.
        /// </summary>
        [XmlAttribute]
        public int Version;

        #endregion

        #region Constructors

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to build instances while reading.
        /// </summary>
        public PersistentEffectTemplate()
        {
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Returns null instead of throwing, so callers must check the result before using it.
        /// </summary>
        public static PersistentEffectTemplate FromXml(System.IO.Stream xmlStream)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(PersistentEffectTemplate));

                XmlReaderSettings xrs = new XmlReaderSettings();

                // This is to avoid "Unhandled Exception" problems when reading the file.
                xrs.CheckCharacters = false;

                // The caller keeps ownership of the stream; the reader's default settings leave it
                // open after disposal.
                using (XmlReader r = XmlReader.Create(xmlStream, xrs))
                {
                    return (PersistentEffectTemplate)xs.Deserialize(r);
                }
            }
            catch (Exception)
            {
                // Any failure ends here as null, including malformed XML, a root element other
                // than SympholightEffectTemplate, and stream read errors.
                return null;
            }

        }

        /// <summary>
        /// Unlike FromXml, errors here propagate to the caller, and the stream is left open.
        /// </summary>
        public void SaveToXml(System.IO.Stream xmlStream)
        {
            if (Models != null)
            {
                // A null entry in Models throws NullReferenceException here before anything is
                // written.
                for (int x = 0; x < Models.Count; x++)
                {
                    // This change is made on the live models, so it remains after the save.
                    Models[x].UnknownAttributes = null;
                    Models[x].UnknownElements = null;
                }
            }
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(PersistentEffectTemplate));
            serializer.Serialize(xmlStream, this);
        }

        #endregion
    }
}
