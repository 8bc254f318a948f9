using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Torverex.Content.ActionPad.Controls.Data
{
	/// <summary>
	/// Writes the ActionPad's data objects (data contracts) as the JSON the ActionPad page reads,
	/// and reads them back. What cannot be read gives the type's default (null for the data
	/// classes), so a caller can leave a bad entry out.
	/// </summary>
	public static class JsonHelper
	{
		public static string Serialize(object data)
		{
			if (data == null)
			{
				return null;
			}
			return Write(data.GetType(), data);
		}

		public static string Serialize<T>(T data)
		{
			if (data == null)
			{
				return null;
			}
			return Write(data.GetType(), data);
		}

		public static T Deserialize<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return default(T);
			}
			try
			{
				using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
				{
					return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
				}
			}
			catch (SerializationException)
			{
				return default(T);
			}
			catch (InvalidCastException)
			{
				return default(T);
			}
		}

		private static string Write(Type type, object data)
		{
			using (var stream = new MemoryStream())
			{
				new DataContractJsonSerializer(type).WriteObject(stream, data);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}
	}
}
