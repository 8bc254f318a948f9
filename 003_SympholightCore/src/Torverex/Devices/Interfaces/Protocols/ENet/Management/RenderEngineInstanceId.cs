using System;
using Torverex.Contracts.Internal;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// The id of a render engine found over ENet: its instance id. Two ids of the same instance
	/// are equal, so the distributed lighting system keeps one configuration per engine.
	/// </summary>
	public sealed class RenderEngineInstanceId : IEngineInstanceId, IEquatable<RenderEngineInstanceId>
	{
		public RenderEngineInstanceId(Guid instanceId)
		{
			InstanceId = instanceId;
		}

		public Guid InstanceId { get; }

		public bool Equals(RenderEngineInstanceId other) => other != null && other.InstanceId == InstanceId;

		public override bool Equals(object obj) => Equals(obj as RenderEngineInstanceId);

		public override int GetHashCode() => InstanceId.GetHashCode();

		public override string ToString() => InstanceId.ToString();
	}
}
