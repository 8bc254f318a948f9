using System;
using System.Threading;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// A file upload to an ENet device (firmware or data), sent to an ENet2 controller in parts of
	/// <see cref="PartSize"/> bytes (ENetFileUpload), each answered by the controller before the
	/// next goes. A live interface creates it for its device; interfaces whose device takes no
	/// uploads create none.
	/// </summary>
	public class ENetFileTransfer
	{
		/// <summary>
		/// Bytes of the file in one part, so that a part fits in one datagram (this tree's own figure).
		/// </summary>
		public const int PartSize = 1024;

		private const int AnswerTimeoutMilliseconds = 1000;

		// The numbers of one run start anywhere, so that a device tells them from those of an earlier run.
		private static int _lastNumber = Environment.TickCount;

		public ENetFileTransfer(object token, string fileName, string version, ENetRunlevel requiredRunlevel, bool isFirmware, bool clearFileSystem, byte[] data)
		{
			Token            = token;
			FileName         = fileName;
			Version          = version;
			RequiredRunlevel = requiredRunlevel;
			IsFirmware       = isFirmware;
			ClearFileSystem  = clearFileSystem;
			Data             = data;
			Number           = (uint) Interlocked.Increment(ref _lastNumber);
		}

		public object Token { get; }

		public string FileName { get; }

		public string Version { get; }

		public ENetRunlevel RequiredRunlevel { get; }

		public bool IsFirmware { get; }

		public bool ClearFileSystem { get; }

		public byte[] Data { get; }

		/// <summary>
		/// The upload's number, the sequence of its parts.
		/// </summary>
		public uint Number { get; }

		public int PartCount => Math.Max(1, (Data.Length + PartSize - 1) / PartSize);

		/// <summary>
		/// Set to stop the transfer before its next part.
		/// </summary>
		public bool IsCancelled { get; set; }

		/// <summary>
		/// Sends part index to the controller; true once the controller answered it.
		/// </summary>
		public bool SendPart(RemoteENet2Controller device, int index)
		{
			var offset = index * PartSize;
			var part = new ENetFileUpload
			{
				AddressMacTarget = new MacAddress(device.Mac),
				IsFirmware       = IsFirmware,
				Runlevel         = RequiredRunlevel,
				ClearFileSystem  = ClearFileSystem,
				Length           = (uint) Data.Length,
				FileName         = FileName,
				Version          = Version,
				Data             = new byte[Math.Min(PartSize, Data.Length - offset)]
			};
			Array.Copy(Data, offset, part.Data, 0, part.Data.Length);
			part.Prepare(0, Number, (ushort) index, (ushort) PartCount);
			return ENetLineRequest.Send<ENetFileUploadAnswer>(device, part, a => a.Sequence == Number && a.Index == index, AnswerTimeoutMilliseconds) != null;
		}
	}
}
