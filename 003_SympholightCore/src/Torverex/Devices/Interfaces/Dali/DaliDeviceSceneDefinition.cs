using System.Linq;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The scenes of a DALI ballast: for each scene the light output in percent, or -1 where the
	/// ballast takes no part in the scene (MASK); for colour ballasts also the scene's hue (degrees),
	/// saturation (percent) and colour temperature (kelvin).
	/// </summary>
	public sealed class DaliDeviceSceneDefinition
	{
		/// <summary>
		/// A definition of <paramref name="sceneCount"/> scenes the ballast takes no part in.
		/// </summary>
		public DaliDeviceSceneDefinition(int sceneCount)
		{
			SceneValues = Enumerable.Repeat(-1.0, sceneCount).ToArray();
			SceneHues = new double[sceneCount];
			SceneSaturations = new double[sceneCount];
			SceneTemperatures = new uint[sceneCount];
		}

		public double[] SceneValues { get; }

		public double[] SceneHues { get; }

		public double[] SceneSaturations { get; }

		public uint[] SceneTemperatures { get; }
	}
}
