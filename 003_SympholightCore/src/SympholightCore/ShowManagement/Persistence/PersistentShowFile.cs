/*
 * Root object of a show document, holding its version history, the list of model sections and
 * identifying attributes. FromXml builds one from a stream and SaveToXml writes one back, and both
 * lazily create and reuse a per-thread XmlSerializer for this type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

using Torverex.Contracts;

using SympholightCore.ShowManagement.Persistence;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore.ShowManagement.Persistence
{
	[Serializable()]
	[XmlRoot("SympholightShow")]
	public sealed class PersistentShowFile : IPersistentShowFile
	{
		/// <summary>
		/// ThreadStatic gives each thread its own instance and leaves it null on any new thread, so
		/// both methods create it before use.
		/// </summary>
		[ThreadStatic]
		private static XmlSerializer s_passivePersistentModelSerializer;

		[XmlArray]
		[XmlArrayItem("Version")]
		public List<PersistentShowFileVersion> Versions;

		[XmlArray]
		[XmlArrayItem("Model")]
		public List<PersistentModel> Models;

		[XmlAttribute]
		public Int32 Version;

		[XmlAttribute]
		public Guid ShowId;

		[XmlAttribute]
		public Guid SaveId;

		[XmlAttribute]
		public String Timestamp;

		public PersistentShowFile()
		{
			
		}

		public static PersistentShowFile FromXml(Stream xmlStream)
		{
			if (PersistentShowFile.s_passivePersistentModelSerializer == null)
			{
				PersistentShowFile.s_passivePersistentModelSerializer = new XmlSerializer(typeof(PersistentShowFile));
			}

			// CheckCharacters = false lets the reader accept characters that are not legal in XML
			// instead of throwing.
			using (var xmlReader = XmlReader.Create(xmlStream, new XmlReaderSettings() { CheckCharacters = false }))
			{
				return (PersistentShowFile)PersistentShowFile.s_passivePersistentModelSerializer.Deserialize(xmlReader);
			}
		}

		public void SaveToXml(Stream xmlStream)
		{
			// Clears the unknown content on the model objects themselves, so after saving, that
			// content is gone from memory as well as from the written stream.
			if (this.Models != null)
			{
				for (Int32 modelIndex = 0; modelIndex < this.Models.Count; modelIndex++)
				{
					this.Models[modelIndex].UnknownAttributes = null;
					this.Models[modelIndex].UnknownElements = null;
				}
			}

			if (PersistentShowFile.s_passivePersistentModelSerializer == null)
			{
				PersistentShowFile.s_passivePersistentModelSerializer = new XmlSerializer(typeof(PersistentShowFile));
			}

			PersistentShowFile.s_passivePersistentModelSerializer.Serialize(xmlStream, this);
		}
	}
}
