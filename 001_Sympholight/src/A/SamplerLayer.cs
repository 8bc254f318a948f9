using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;

namespace A
{
	/// <summary>
	/// Custom RenderLayer that also sets its own sampler mode.
	/// </summary>
	internal sealed class SamplerLayer : Layer
	{
		public SamplerLayer(RenderManager renderManager) : base(renderManager)
		{
		}

		/// <summary>
		/// Sets the state of the device.
		/// </summary>
		protected override void SetDevice()
		{
			this.renderState.BlendMode = (BlendMode)OF.IQ(40341);
			this.renderState.SamplerMode = (AddressMode)OF.IQ(40345);
			this.renderState.CullMode = (CullMode)OF.IQ(40349);
			this.renderState.DepthMode = (DepthMode)OF.IQ(40353);
			this.renderState.FillMode = (FillMode)OF.IQ(40357);
			this.renderState.MaxAnisotropy = (AnisotropyLevel)OF.IQ(40361);
		}

		/// <summary>
		/// Restores the state of the device (empty)
		/// </summary>
		protected override void RestoreDevice()
		{
		}
	}
}
