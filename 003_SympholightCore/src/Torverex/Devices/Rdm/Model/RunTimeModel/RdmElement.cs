using System.Collections.Generic;
using Torverex.Devices.Rdm.Enum;

namespace Torverex.Devices.Rdm.Model.RunTimeModel
{
	/// <summary>
	/// One parameter of an RDM device ("DeviceLabel.1"), holding the attributes read with it.
	/// </summary>
	public sealed class RdmElement
	{
		private readonly Dictionary<string, RdmAttributeBase> attributes = new Dictionary<string, RdmAttributeBase>();

		public RdmElement(string identifier)
		{
			Identifier = identifier;
		}

		public string Identifier { get; }

		/// <summary>
		/// The device the parameter belongs to.
		/// </summary>
		public RdmTopologyElement Parent { get; internal set; }

		public IReadOnlyDictionary<string, RdmAttributeBase> ReadOnlyAttributes => attributes;

		/// <summary>
		/// The identifier of the (first) element or attribute of a parameter.
		/// </summary>
		public static string GetIdentifier(RdmParameterId parameterId)
		{
			return parameterId + ".1";
		}

		public RdmAttributeBase GetAttribute(string identifier)
		{
			lock (attributes)
			{
				return attributes.TryGetValue(identifier, out var attribute) ? attribute : null;
			}
		}

		public RdmAttributeBase GetAttribute(RdmParameterId parameterId)
		{
			return GetAttribute(GetIdentifier(parameterId));
		}

		internal void SetAttribute(RdmAttributeBase attribute)
		{
			lock (attributes)
			{
				attributes[attribute.Identifier] = attribute;
			}

			attribute.Parent = this;
		}
	}
}
