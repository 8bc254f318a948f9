namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// One scene of a ballast's scene definition: its light output in percent (-1: the ballast takes
	/// no part in the scene), hue, saturation and colour temperature. A scene number outside the
	/// definition counts as not taking part.
	/// </summary>
	public sealed class DaliSceneValue
	{
		public DaliSceneValue(DaliDeviceSceneDefinition definition, int sceneNo)
		{
			Value = -1;
			if (definition == null || sceneNo < 0 || sceneNo >= definition.SceneValues.Length)
				return;

			Value = definition.SceneValues[sceneNo];
			Hue = definition.SceneHues[sceneNo];
			Saturation = definition.SceneSaturations[sceneNo];
			Temperature = definition.SceneTemperatures[sceneNo];
		}

		/// <summary>
		/// A copy of the given scene value, to be changed in one of its parts.
		/// </summary>
		public DaliSceneValue(DaliSceneValue other)
		{
			Value = other.Value;
			Hue = other.Hue;
			Saturation = other.Saturation;
			Temperature = other.Temperature;
		}

		public double Value { get; set; }

		public double Hue { get; set; }

		public double Saturation { get; set; }

		public uint Temperature { get; set; }
	}
}
