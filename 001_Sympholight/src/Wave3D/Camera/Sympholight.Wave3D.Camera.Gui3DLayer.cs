using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;

namespace Sympholight.Wave3D.Camera
{
	/// <summary>
	/// Custom RenderLayer for the 3D GUI.
	/// </summary>
	public class Gui3DLayer : Layer
	{
		public Gui3DLayer(RenderManager renderManager) : base(renderManager)
		{
		}

		/// <summary>
		/// Sets the state of the device.
		/// </summary>
		protected override void SetDevice()
		{
			this.renderState.CullMode = (CullMode)A.OF.IQ(40321);
			this.renderState.DepthMode = (DepthMode)A.OF.IQ(40325);
			this.renderState.BlendMode = (BlendMode)A.OF.IQ(40329);
			this.renderState.FillMode = (FillMode)A.OF.IQ(40333);
			this.renderState.MaxAnisotropy = (AnisotropyLevel)A.OF.IQ(40337);
		}

		/// <summary>
		/// Restores the state of the device (empty)
		/// </summary>
		protected override void RestoreDevice()
		{
		}
	}
}
