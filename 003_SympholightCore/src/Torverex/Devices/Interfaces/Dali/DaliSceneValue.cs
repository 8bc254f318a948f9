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

		public double Value { get; }

		public double Hue { get; }

		public double Saturation { get; }

		public uint Temperature { get; }
	}
}
