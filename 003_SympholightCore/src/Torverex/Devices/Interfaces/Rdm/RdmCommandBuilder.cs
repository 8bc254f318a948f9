using Torverex.Contracts.Rdm;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.Rdm
{
	/// <summary>
	/// Makes RDM commands from a parameter ID, GET or SET, and the parameter data.
	/// </summary>
	[SingletonService(typeof(IRdmCommandBuilder))]
	public sealed class RdmCommandBuilder : IRdmCommandBuilder
	{
		public IRdmCommand Build(ushort pid, bool isGetCommand, byte[] payload)
		{
			return new Command(pid, isGetCommand, payload ?? new byte[0]);
		}

		private sealed class Command : IRdmCommand
		{
			public Command(ushort pid, bool isGetCommand, byte[] payload)
			{
				Pid = pid;
				IsGetCommand = isGetCommand;
				Payload = payload;
			}

			public ushort Pid { get; }

			public bool IsGetCommand { get; }

			public byte[] Payload { get; }
		}
	}
}
