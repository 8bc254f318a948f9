using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model
{
	/// <summary>
	/// The DALI groups (0 to 15) a ballast is a member of, one bit per group.
	/// </summary>
	[Flags]
	public enum DaliBallastMemberOfGroups : uint
	{
		None = 0,
		Group0 = 1u << 0,
		Group1 = 1u << 1,
		Group2 = 1u << 2,
		Group3 = 1u << 3,
		Group4 = 1u << 4,
		Group5 = 1u << 5,
		Group6 = 1u << 6,
		Group7 = 1u << 7,
		Group8 = 1u << 8,
		Group9 = 1u << 9,
		Group10 = 1u << 10,
		Group11 = 1u << 11,
		Group12 = 1u << 12,
		Group13 = 1u << 13,
		Group14 = 1u << 14,
		Group15 = 1u << 15
	}
}
