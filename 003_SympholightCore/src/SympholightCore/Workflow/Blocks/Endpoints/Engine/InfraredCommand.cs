/*
 * Packs and unpacks an infrared code held in a uint: a 5-bit device code at bits 14–18, a 6-bit
 * command at bits 8–13 whose seventh bit is stored inverted in bit 20, and a toggle flag at bit
 * 19. The event args carry one decoded command to handlers.
 */
namespace SympholightCore.Workflow.Blocks.Endpoints.Engine;

using System;

public class InfraredReceivedEventArgs : EventArgs
{
  private readonly InfraredCommand _command;

  public InfraredReceivedEventArgs(InfraredCommand command)
  {
    _command = command;
  }

  public InfraredCommand Command
  {
    get
    {
      return _command;
    }
  }
}

public class InfraredCommand : IComparable<InfraredCommand>
{
  private readonly byte _deviceCode;
  private readonly byte _command;
  private readonly bool _toggleBitSet;
  private readonly uint _data;

  public InfraredCommand(uint rawData)
  {
    // GetBytes, Reverse and ToUInt32 together swap the byte order on any host, so 0x11223344
    // becomes 0x44332211.
    var byteData = BitConverter.GetBytes(rawData);

    Array.Reverse(byteData);

    _data = BitConverter.ToUInt32(byteData,
                             0);

    _deviceCode = (byte)((Data >> 14) & 0x1f); // We only want 5 bits of device code.
    _command = (byte)((Data >> 8) & 0x3f); // We only want 6 bits of command data.

    // If bit 20 is clear, 64 is added to the command.
    _command = (byte)(Command | (~((Data >> 14)) & 64));

    // Is toggle bit set?
    _toggleBitSet = (Data & 0x80000) != 0;
  }

  public InfraredCommand(byte deviceCode,
                         byte command)
  {
    _deviceCode = deviceCode;
    _command = command;
    _toggleBitSet = false;

    uint commandUint = command;

    uint deviceCodeUint = deviceCode;

    // Inverse of the raw decoding: command 70 (0x46) gives Data 0x600, and decoding 0x600 yields 6
    // | 64 = 70 because bit 20 is clear.
    _data = (deviceCodeUint << 14) | ((commandUint & 0x3F) << 8) | ((~commandUint & 0x40) << 14);
  }

  public byte DeviceCode => _deviceCode;

  public byte Command => _command;

  public bool ToggleBitSet => _toggleBitSet;

  internal uint Data => _data;

  public int CompareTo(InfraredCommand other)
  {
    // Bit 19 is masked out, so two presses of one key that differ only in the toggle bit compare
    // equal.
    return (Data & ~0x080000L).CompareTo(other.Data & ~0x080000L);
  }
}
