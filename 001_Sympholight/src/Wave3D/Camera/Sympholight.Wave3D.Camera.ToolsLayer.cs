using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;

namespace Sympholight.Wave3D.Camera
{
	/// <summary>
	/// Custom Layer that renders the scene (tools).
	/// </summary>
	public class ToolsLayer : Layer
	{
		public ToolsLayer(RenderManager renderManager) : base(renderManager)
		{
		}

		/// <summary>
		/// Sets the device.
		/// </summary>
		protected override void SetDevice()
		{
			this.renderState.BlendMode = (BlendMode)A.OF.IQ(40629);
			this.renderState.SamplerMode = (AddressMode)A.OF.IQ(40633);
			this.renderState.CullMode = (CullMode)A.OF.IQ(40637);
			this.renderState.DepthMode = (DepthMode)A.OF.IQ(40641);
			this.renderState.FillMode = (FillMode)A.OF.IQ(40645);
			this.renderState.MaxAnisotropy = (AnisotropyLevel)A.OF.IQ(40649);
		}

		/// <summary>
		/// Restore the device.
		/// </summary>
		protected override void RestoreDevice()
		{
		}
	}
}
