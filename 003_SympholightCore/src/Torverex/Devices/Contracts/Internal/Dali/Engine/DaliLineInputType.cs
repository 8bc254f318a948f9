namespace Torverex.Devices.Contracts.Internal.Dali.Engine
{
	/// <summary>
	/// How the input devices of a DALI line report: polled by the line, or sending their events
	/// themselves (OSM), or as bus devices.
	/// </summary>
	public enum DaliLineInputType
	{
		Poll,
		Osm,
		Bus
	}
}
