using System.Text;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Torverex.Devices.Rdm.Model.AttributeDefinitions
{
	/// <summary>
	/// The LOCK_STATE parameter of a found device (ANSI E1.37-1), read through the RDM manager that
	/// found the device; the maker's name of each state is kept in an element
	/// "ManufacturerLockStateDescription.n" (attributes LockState and LockStateDescription). A new
	/// state is sent as a SET command with the PIN and read back.
	/// </summary>
	public sealed class RdmLockStateEventAttribute : RdmAttributeBase
	{
		private const string DescriptionPrefix = "ManufacturerLockStateDescription";
		private readonly SympholightRdmManager _rdmManager;

		private RdmLockStateEventAttribute(SympholightRdmManager rdmManager)
			: base(RdmElement.GetIdentifier(RdmParameterId.LockState))
		{
			_rdmManager = rdmManager;
		}

		public RdmRunTimeModel RdmRunTimeModel => _rdmManager.ModelManager.RunTimeModel;

		/// <summary>The current state (0: unlocked).</summary>
		public byte LockState { get; private set; }

		public override object GetValue()
		{
			return LockState;
		}

		/// <summary>
		/// Sets the state (PIN two bytes, high byte first, then the state); true when the device
		/// acknowledged. The state is read back from the device afterwards.
		/// </summary>
		public bool ChangeLockState(byte lockState, ushort pin)
		{
			var fixture = Parent?.Parent?.Id.ToFixtureIdentifier();
			if (fixture == null)
				return false;

			var acknowledged = _rdmManager.Set(fixture.Value, RdmParameterId.LockState, new[] { (byte) (pin >> 8), (byte) pin, lockState });
			Read(fixture.Value);
			return acknowledged;
		}

		/// <summary>
		/// Reads the current state; returns the number of states the device has (0 when it did not
		/// answer).
		/// </summary>
		private byte Read(RdmIdentifier fixture)
		{
			var answer = _rdmManager.Get(fixture, RdmParameterId.LockState);
			if (answer == null || answer.Length != 2)
				return 0;

			LockState = answer[0];
			if (Parent != null)
				RdmRunTimeModel.NotifyAttributeChanged(this);
			return answer[1];
		}

		/// <summary>
		/// Gives a found device that answers LOCK_STATE its lock state parameter, once, with the
		/// names of its states.
		/// </summary>
		internal static void AddTo(RdmTopologyElement device, SympholightRdmManager rdmManager)
		{
			var fixture = device.Id.ToFixtureIdentifier();
			var identifier = RdmElement.GetIdentifier(RdmParameterId.LockState);
			if (fixture == null || device.GetElement(identifier) != null)
				return;

			var attribute = new RdmLockStateEventAttribute(rdmManager);
			var count = attribute.Read(fixture.Value);
			if (count == 0)
				return;

			device.GetOrAddElement(identifier).SetAttribute(attribute);
			for (var state = 1; state <= count; state++)
			{
				var answer = rdmManager.Get(fixture.Value, RdmParameterId.LockStateDescription, new[] { (byte) state });
				if (answer == null || answer.Length < 1)
					continue;

				var element = device.GetOrAddElement(DescriptionPrefix + "." + answer[0]);
				element.SetAttribute(new RdmAttribute<byte>("LockState", answer[0]));
				element.SetAttribute(new RdmAttribute<string>("LockStateDescription", Encoding.ASCII.GetString(answer, 1, answer.Length - 1).TrimEnd('\0')));
			}
		}
	}
}
