using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;

namespace A
{
	/// <summary>
	/// Custom RenderLayer that renders the scene with 3D transparent points.
	/// </summary>
	internal sealed class TransparentPointsLayer : Layer
	{
		public TransparentPointsLayer(RenderManager renderManager) : base(renderManager)
		{
		}

		/// <summary>
		/// Sets the state of the device.
		/// </summary>
		protected override void SetDevice()
		{
			this.renderState.CullMode = (CullMode)OF.IQ(40281);
			this.renderState.DepthMode = (DepthMode)OF.IQ(40285);
			this.renderState.BlendMode = (BlendMode)OF.IQ(40289);
			this.renderState.FillMode = (FillMode)OF.IQ(40293);
			this.renderState.MaxAnisotropy = (AnisotropyLevel)OF.IQ(40297);
		}

		/// <summary>
		/// Restores the state of the device (empty)
		/// </summary>
		protected override void RestoreDevice()
		{
		}
	}
}
