using System.Collections.Generic;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;

namespace Torverex.Dali
{
	/// <summary>
	/// A command for DALI control gear, sent at once: its address and the forward frames that
	/// carry it (IEC 62386-102; colour temperature per part 209).
	/// </summary>
	public sealed class DaliInstantDeviceCommand
	{
		public enum InstantCommandType
		{
			Direct,
			Off,
			Up,
			Down,
			StepUp,
			StepDown,
			RecallMaxLevel,
			RecallMinLevel,
			StepDownAndOff,
			OnAndStepUp,
			GoToLastActiveLevel,
			GoToScene,
			SetFadeTime,
			SetFadeRate,
			SetIdentify,
			SetTemporaryColourTemperatureTc,
			SetTemporaryRgbWaf
		}

		private const byte SetDtr0 = 0xA3, SetDtr1 = 0xC3, EnableDeviceType = 0xC1;

		public DaliInstantDeviceCommand(DaliProtocolType protocolType, DaliAddressType addressType, byte address, InstantCommandType command, uint commandParameter, int levelTarget = 0)
		{
			ProtocolType = protocolType;
			AddressType = addressType;
			Address = address;
			Command = command;
			CommandParameter = commandParameter;
			LevelTarget = levelTarget;
		}

		public DaliProtocolType ProtocolType { get; }

		public DaliAddressType AddressType { get; }

		public byte Address { get; }

		public InstantCommandType Command { get; }

		public uint CommandParameter { get; }

		public int LevelTarget { get; }

		/// <summary>
		/// The address byte YAAAAAAS: short address 0AAAAAA, group 100GGGG, broadcast 1111111;
		/// S is 0 for a direct arc power level and 1 for a command.
		/// </summary>
		public static byte AddressByte(DaliAddressType addressType, byte address, bool isCommand)
		{
			byte value;
			switch (addressType)
			{
				case DaliAddressType.Short:
					value = (byte) ((address & 0x3F) << 1);
					break;
				case DaliAddressType.Group:
					value = (byte) (0x80 | (address & 0x0F) << 1);
					break;
				default:
					value = 0xFE;
					break;
			}

			return (byte) (value | (isCommand ? 1 : 0));
		}

		/// <summary>
		/// The forward frames of the command, in the order they are sent; none for a command that
		/// has no frame (identification ends by itself, an RGBWAF value is not sent as an
		/// instant command).
		/// </summary>
		public IReadOnlyList<IDaliCommandFrame> ToFrames()
		{
			var frames = new List<IDaliCommandFrame>();
			var parameter = (byte) CommandParameter;
			switch (Command)
			{
				case InstantCommandType.Direct:
					frames.Add(Frame(AddressByte(AddressType, Address, false), parameter));
					break;
				case InstantCommandType.Off:
					frames.Add(CommandFrame(0x00));
					break;
				case InstantCommandType.Up:
					frames.Add(CommandFrame(0x01));
					break;
				case InstantCommandType.Down:
					frames.Add(CommandFrame(0x02));
					break;
				case InstantCommandType.StepUp:
					frames.Add(CommandFrame(0x03));
					break;
				case InstantCommandType.StepDown:
					frames.Add(CommandFrame(0x04));
					break;
				case InstantCommandType.RecallMaxLevel:
					frames.Add(CommandFrame(0x05));
					break;
				case InstantCommandType.RecallMinLevel:
					frames.Add(CommandFrame(0x06));
					break;
				case InstantCommandType.StepDownAndOff:
					frames.Add(CommandFrame(0x07));
					break;
				case InstantCommandType.OnAndStepUp:
					frames.Add(CommandFrame(0x08));
					break;
				case InstantCommandType.GoToLastActiveLevel:
					frames.Add(CommandFrame(0x0A));
					break;
				case InstantCommandType.GoToScene:
					frames.Add(CommandFrame((byte) (0x10 | (parameter & 0x0F))));
					break;
				case InstantCommandType.SetFadeTime:
					frames.Add(Frame(SetDtr0, parameter));
					frames.Add(CommandFrame(0x2E, true));
					break;
				case InstantCommandType.SetFadeRate:
					frames.Add(Frame(SetDtr0, parameter));
					frames.Add(CommandFrame(0x2F, true));
					break;
				case InstantCommandType.SetIdentify:
					if (CommandParameter != 0)
						frames.Add(CommandFrame(0x25, true));
					break;
				case InstantCommandType.SetTemporaryColourTemperatureTc:
					frames.Add(Frame(SetDtr0, parameter));
					frames.Add(Frame(SetDtr1, (byte) (CommandParameter >> 8)));
					frames.Add(Frame(EnableDeviceType, 8));
					frames.Add(CommandFrame(0xE7));
					frames.Add(Frame(EnableDeviceType, 8));
					frames.Add(CommandFrame(0xE2));
					break;
			}

			return frames;
		}

		private IDaliCommandFrame CommandFrame(byte opcode, bool sendTwice = false)
		{
			return Frame(AddressByte(AddressType, Address, true), opcode, sendTwice);
		}

		private static IDaliCommandFrame Frame(byte address, byte data, bool sendTwice = false)
		{
			return DaliInterfaceCommandFrame.CreateToControllerFrame(0, address, data, 0, 16, sendTwice, (byte) DaliCommandPriority.Normal);
		}
	}
}
