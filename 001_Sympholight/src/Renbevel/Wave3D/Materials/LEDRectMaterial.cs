/*
 * WaveEngine material that draws an LED display rectangle with one shader technique and samples a
 * MemoryAccessor's front buffer as a texture. The constructor takes the rectangle corners and
 * half-pixel radii from a MemoryDescriptor. SetParameters copies the radii into the shader struct
 * on every call and binds the front buffer once it is uploaded.
 */
using System;
using System.Runtime.InteropServices;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Graphics.Effects;

namespace Renbevel.Wave3D.Materials
{
    public sealed class LEDRectMaterial : Material
    {
        /// <summary>
        /// A value type, so base.Parameters holds a copy; any change here must be assigned to
        /// base.Parameters again.
        /// </summary>
        private LEDRectParameters parameters;

        private static readonly ShaderTechnique[] techniques =
        new ShaderTechnique[] {
            new ShaderTechnique("LED display rect", LEDRect.VertexShader, LEDRect.PixelShader, WaveEngine.Common.Graphics.VertexFormats.VertexPositionNormalTexture.VertexFormat)
        };

        private readonly MemoryAccessor accessor;
        private float radiusX;
        private float radiusY;
        private readonly MemoryDescriptor memoryDescriptor;

        /// <summary>
        /// Initializes a new instance of the LEDRectMaterial class.
        /// </summary>
        /// <param name="accessor"></param>
        /// <param name="memoryDescriptor"></param>
        public LEDRectMaterial(MemoryAccessor accessor, MemoryDescriptor memoryDescriptor)
            : base(DefaultLayers.Opaque)
        {
            this.memoryDescriptor = memoryDescriptor;
            this.accessor = accessor;

            // Half of one pixel as a fraction of the width; for example, a PxlWidth of 64 gives
            // 0.5 / 64 = 0.0078125.
            this.RadiusX = 0.5f / this.MemoryDescriptor.PxlWidth;
            this.RadiusY = 0.5f / this.MemoryDescriptor.PxlHeight;

            // The corners go into the struct once here, while the radii are only copied in
            // SetParameters.
            this.parameters.X0 = this.MemoryDescriptor.X0;
            this.parameters.Y0 = this.MemoryDescriptor.Y0;
            this.parameters.X1 = this.MemoryDescriptor.X1;
            this.parameters.Y1 = this.MemoryDescriptor.Y1;

            base.SamplerMode = AddressMode.LinearClamp;

            base.Parameters = parameters;

            try
            {
                this.InitializeTechniques(techniques);
            }
            catch (Exception)
            {
            }
        }

        public override void SetParameters(bool cached)
        {
            base.SetParameters(cached);

            // Copied every call, so a changed RadiusX or RadiusY reaches the shader on the next
            // draw.
            this.parameters.RadiusX = this.RadiusX;
            this.parameters.RadiusY = this.RadiusY;

            base.Parameters = parameters;

            // Until the front buffer is uploaded, no texture is bound by this call.
            if (!this.MemoryAccessor.FrontBuffer.IsUploaded)
            {
                return;
            }

            // Binding happens under the front buffer's lock, so the texture is not bound while
            // another holder of the lock changes it.
            lock (this.MemoryAccessor.LockFrontBuffer)
            {
                graphicsDevice.SetTexture(this.MemoryAccessor.FrontBuffer, 2);
            }
        }

        public MemoryAccessor MemoryAccessor => accessor;

        public float RadiusX
        {
            get { return radiusX; }
            set { radiusX = value; }
        }

        public float RadiusY
        {
            get { return radiusY; }
            set { radiusY = value; }
        }

        public MemoryDescriptor MemoryDescriptor => memoryDescriptor;

        public override string CurrentTechnique
        {
            // There is one technique, so the name is always that of the first entry.
            get { return techniques[0].Name; }
        }

        /// <summary>
        /// Six floats take 24 bytes; the layout pads them to 32, a multiple of 16, as shader
        /// constant buffers require.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 32)]
        private struct LEDRectParameters
        {
            public float RadiusX;

            public float RadiusY;

            public float X0;

            public float Y0;

            public float X1;

            public float Y1;
        }
    }
}
