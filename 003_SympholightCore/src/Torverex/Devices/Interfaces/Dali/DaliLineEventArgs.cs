using System;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// A DALI line changed (its display name): the line id and the new name.
	/// </summary>
	public class DaliLineEventArgs : EventArgs
	{
		public DaliLineEventArgs(Guid lineId, string name)
		{
			LineId = lineId;
			Name = name;
		}

		public Guid LineId { get; }

		public string Name { get; }
	}
}
