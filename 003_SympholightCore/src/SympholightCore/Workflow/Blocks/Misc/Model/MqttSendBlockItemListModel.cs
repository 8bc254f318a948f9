/*
 * Holds the MQTT send items of a sender block and converts them to and from the string form that
 * ISerializableData uses. That form is XML written by XmlSerializer, UTF-8 encoded and then Base64
 * encoded. Both directions sort the items by Identifier with ordinal comparison, so a round trip
 * keeps a stable order. GetByIdentifier is the lookup the sender block uses to find the item
 * behind an identifier.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using Torverex.Base.Utils;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	[Serializable]
	public class MqttSendBlockItemListModel : List<MqttSendBlockItemModel>, ISerializableData
	{


		/// <summary>
		/// Create empty list
		/// </summary>
		public MqttSendBlockItemListModel() { }

		/// <summary>
		/// Create list from serialized string
		/// </summary>
		/// <param name="serializedData"></param>
		public MqttSendBlockItemListModel(string serializedData)
		{
			Deserialize(serializedData);
		}



		/// <summary>
		/// Shared default instance, used as the property default and seeded into new sender blocks.
		/// A change made to it reaches every place holding this reference.
		/// </summary>
		public static readonly MqttSendBlockItemListModel Empty = new MqttSendBlockItemListModel();


		/// <summary>
		/// Returns a fixed localized text, not the item contents.
		/// </summary>
		public override string ToString()
		{
			return Loc.Workflow.modbus_blockDescription_Send;
		}



		/// <summary>
		/// Get MQTT entry by using its identifier
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		public MqttSendBlockItemModel GetByIdentifier(String identifier)
		{
			// Linear search with ordinal string equality. The first match wins when identifiers
			// repeat, and null is returned when none matches.
			foreach (MqttSendBlockItemModel x in this)
			{
				if (x.Identifier == identifier)
				{
					return x;
				}
			}
			return null;
		}


		#region Private
		private void Deserialize(string serializedData)
		{
			// A null input is treated as an empty string before Base64 decoding. The decoded bytes
			// are read as UTF-8 XML text.
			string decodedString = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(serializedData ?? string.Empty));
			StringReader stringReader = new StringReader(decodedString);

			XmlSerializer xs = new XmlSerializer(typeof(MqttSendBlockItemListModel));

			// The list is cleared before parsing, so if deserialization throws, it is left empty.
			Clear();

			MqttSendBlockItemListModel tmpList;
			XmlReaderSettings settings = new XmlReaderSettings();
			// With CheckCharacters off, the reader does not throw on characters outside the XML
			// character range.
			settings.CheckCharacters = false;
			using (XmlReader reader = XmlReader.Create(stringReader, settings))
			{
				tmpList = (MqttSendBlockItemListModel)xs.Deserialize(reader);
			}


			tmpList.Sort((MqttSendBlockItemModel x, MqttSendBlockItemModel y) => String.Compare(x.Identifier, y.Identifier, StringComparison.Ordinal));

			foreach (MqttSendBlockItemModel item in tmpList)
			{
				Add(item);
			}
		}



		#endregion

		#region ISerializableData

		public string Serialize()
		{
			return ToXml();
		}

		#endregion

		#region XML


		/// <summary>
		/// Serialize object to XML
		/// </summary>
		/// <returns></returns>
		private string ToXml()
		{
			// Sorts this list in place, so calling Serialize also reorders the live items.
			this.Sort((MqttSendBlockItemModel x, MqttSendBlockItemModel y) => String.Compare(x.Identifier, y.Identifier, StringComparison.Ordinal));
			StringWriter stringWriter = new StringWriter();
			XmlSerializer xs = new XmlSerializer(typeof(MqttSendBlockItemListModel));
			xs.Serialize(stringWriter, this);
			var st = stringWriter.ToString();
			// The XML text is turned into UTF-8 bytes and then into Base64, the reverse of the
			// steps in Deserialize.
			return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(st));
		}

		#endregion

	}
}
