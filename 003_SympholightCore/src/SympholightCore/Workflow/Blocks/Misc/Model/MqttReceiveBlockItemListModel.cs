/*
 * Stores a list of MQTT receive items as one string, so it can live in a single serializable block
 * property. Serialize sorts the items by identifier, writes the list as XML, encodes it as UTF-8
 * and returns it as Base64. The string constructor reverses these steps and refills the list in
 * the same sorted order. Because both paths sort with ordinal comparison, equal content always
 * yields the same text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Torverex.Base.Utils;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	[Serializable]
	public class MqttReceiveBlockItemListModel: List<MqttReceiveBlockItemModel>, ISerializableData
	{
		/// <summary>
		/// Shared default instance, used by MqttReceiverBlock as the default value of its setup
		/// property.
		/// </summary>
		public static readonly MqttReceiveBlockItemListModel Empty = new MqttReceiveBlockItemListModel();

		public MqttReceiveBlockItemListModel()
		{
		}

		public MqttReceiveBlockItemListModel(string serializedData)
		{
			LoadData(serializedData);
		}

		public override string ToString()
		{
			// Returns a fixed placeholder rather than the item contents.
			return "[...]";
		}

		public MqttReceiveBlockItemModel GetByIdentifier(string identifier)
		{
			// Compares identifiers with ordinal string equality. Returns null when no item
			// matches; with duplicate identifiers, it returns the first one in the current order.
			return this.Where(item => item.Identifier == identifier).FirstOrDefault();
		}

		/// <inheritdoc />
		public string Serialize()
		{
			return SerializeData();
		}

		private string SerializeData()
		{
			// Sorts this list in place, so calling Serialize also changes the order callers see.
			Sort((x, y) => string.Compare(x.Identifier, y.Identifier, System.StringComparison.Ordinal));

			using (var sw = new StringWriter())
			{
				var xs = new XmlSerializer(typeof(MqttReceiveBlockItemListModel));
				xs.Serialize(sw, this);
				return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(sw.ToString()));
			}
		}

		private void LoadData(string sx)
		{
			// A null argument is treated as an empty string before Base64 decoding.
			string s = Encoding.UTF8.GetString(System.Convert.FromBase64String(sx ?? string.Empty));

			using (var sr = new StringReader(s))
			{
				var xs = new XmlSerializer(typeof(MqttReceiveBlockItemListModel));

				// The list is cleared before parsing, so if deserialization throws, the list is
				// left empty.
				Clear();

				MqttReceiveBlockItemListModel temporaryModel;

				// CheckCharacters set to false lets the reader accept characters that XML would
				// otherwise reject.
				using (var xr = XmlReader.Create(sr, new XmlReaderSettings { CheckCharacters = false }))
				{
					temporaryModel = (MqttReceiveBlockItemListModel)xs.Deserialize(xr);
				}

				// Items are sorted by ordinal identifier before being copied in, matching the
				// order Serialize produces.
				temporaryModel.Sort((x, y) => string.Compare(x.Identifier, y.Identifier, System.StringComparison.Ordinal));

				foreach (var item in temporaryModel)
				{
					Add(item);
				}
			}
		}
	}
}
