using System;

namespace Sympholight.Wave3D.Camera
{
	/// <summary>
	/// The render layers the 3D view adds to the engine's default layers, as the layer types
	/// materials are drawn in.
	/// </summary>
	public static class ExtendedLayers
	{
		/// <summary>
		/// The layer of the 3D GUI (<see cref="Gui3DLayer"/>).
		/// </summary>
		public static readonly Type Gui3D = typeof(Gui3DLayer);

		/// <summary>
		/// The layer of the editing tools (<see cref="ToolsLayer"/>).
		/// </summary>
		public static readonly Type Tools = typeof(ToolsLayer);
	}
}
