using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;

namespace Torverex.Sympholight.EDmx
{
	/// <summary>
	/// An Art-Net node found on the network, as its last ArtPollReply describes it.
	/// </summary>
	public sealed class ArtNetDeviceSympholight : INotifyPropertyChanged
	{
		private readonly Action<byte[], IPEndPoint> _send;
		private string _shortName;
		private string _longName;
		private IReadOnlyList<int> _outputPortUniverses = new int[0];

		internal ArtNetDeviceSympholight(uint unicastIp, byte bindIndex, Action<byte[], IPEndPoint> send)
		{
			UnicastIp = unicastIp;
			BindIndex = bindIndex;
			_send = send;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The node's IPv4 address (as IPAddress keeps it).
		/// </summary>
		public uint UnicastIp { get; }

		public byte BindIndex { get; }

		public string ShortName
		{
			get => _shortName;
			private set => Set(ref _shortName, value);
		}

		public string LongName
		{
			get => _longName;
			private set => Set(ref _longName, value);
		}

		/// <summary>
		/// The port addresses (15 bit universes) of the node's output ports.
		/// </summary>
		public IReadOnlyList<int> OutputPortUniverses
		{
			get => _outputPortUniverses;
			private set
			{
				_outputPortUniverses = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Sends an ArtAddress to the node: net and sub-net switch, command, names and the universe
		/// switches of its four input and output ports (port 1 in the lowest byte).
		/// </summary>
		public void SendAddressMessage(byte netSwitch, byte command, byte subSwitch, string shortName, string longName, uint swIn, uint swOut, byte acnPriority)
		{
			var packet = ArtNetProtocol.Header(ArtNetProtocol.OpAddress, 107);
			packet[12] = netSwitch;
			packet[13] = BindIndex;
			ArtNetProtocol.WriteString(packet, 14, 18, shortName);
			ArtNetProtocol.WriteString(packet, 32, 64, longName);
			for (var i = 0; i < 4; i++)
			{
				packet[96 + i] = (byte) (swIn >> (8 * i));
				packet[100 + i] = (byte) (swOut >> (8 * i));
			}

			packet[104] = subSwitch;
			packet[105] = acnPriority;
			packet[106] = command;
			_send(packet, new IPEndPoint(new IPAddress(UnicastIp), ArtNetOutputSympholight.ArtNetPort));
		}

		/// <summary>
		/// Takes the node's names and output ports from its reply; false when they are unchanged.
		/// </summary>
		internal bool Update(byte[] reply)
		{
			var changed = false;
			var shortName = ArtNetProtocol.ReadString(reply, 26, 18);
			var longName = ArtNetProtocol.ReadString(reply, 44, 64);
			if (shortName != ShortName)
			{
				ShortName = shortName;
				changed = true;
			}

			if (longName != LongName)
			{
				LongName = longName;
				changed = true;
			}

			var universes = new List<int>();
			var ports = Math.Min(4, (int) reply[173]);
			for (var i = 0; i < ports; i++)
			{
				if ((reply[174 + i] & 0x80) != 0)
					universes.Add((reply[18] & 0x7F) << 8 | (reply[19] & 0x0F) << 4 | (reply[190 + i] & 0x0F));
			}

			if (!System.Linq.Enumerable.SequenceEqual(universes, OutputPortUniverses))
			{
				OutputPortUniverses = universes;
				changed = true;
			}

			return changed;
		}

		private void Set(ref string field, string value, [CallerMemberName] string propertyName = null)
		{
			if (field == value)
				return;

			field = value;
			OnPropertyChanged(propertyName);
		}

		private void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
