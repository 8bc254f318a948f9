using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using System.Linq;

namespace Sympholight.Wave3D.Components
{
    using Camera = WaveEngine.Framework.Graphics.Camera;

    /// <summary>
    /// Mesh renderer component. Draw a mesh using the specified materials.
    /// </summary>
    [DataContract(Namespace = "WaveEngine.Components.Graphics3D")]
    public class MeshRendererDebug : Drawable3D
    {
        /// <summary>
        /// The model mesh component will be assigned using ResolveDependency method.
        /// It is assigned as required if this component is created in code.
        /// </summary>
        [RequiredComponent(false)]
        public MeshComponent ModelMesh;

        /// <summary>
        /// The material components of current Entity. The model is draw using this material.
        /// </summary>
        public MaterialComponent[] Materials;

        /// <summary>
        /// The transform component of current Entity. The model is draw using this transform matrix.
        /// </summary>
        [RequiredComponent]
        public Transform3D Transform;

        /// <summary>
        /// Set to true after Dispose call.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Set the default values of this components properties.
        /// </summary>
        protected override void DefaultValues()
        {
            base.DefaultValues();
        }

        /// <summary>
        /// Resolves all component´s dependencies.
        /// </summary>
        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            // Materials are collected from the owning entity once, at dependency resolution, and
            // are not refreshed when Draw runs.
            this.Materials = base.Owner.FindComponents<MaterialComponent>(A.OF.IQ(18926) != 0);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Draws the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Draw(TimeSpan gameTime)
        {
            if (ModelMesh.InternalModel == null)
            {
                return;
            }

            // Squared distance avoids a square root and still sorts in the same order. Every mesh
            // of this entity gets the same value, taken from the entity's position.
            float cameraDistance = Vector3.DistanceSquared(((Camera)this.RenderManager.CurrentDrawingCamera3D).Position, this.Transform.Position);
            List<Mesh> meshGroup = this.ModelMesh.MeshGroupByName;

            if (meshGroup == null)
            {
                return;
            }

            for (int m = A.OF.IQ(18930); m < meshGroup.Count; m += A.OF.IQ(18938))
            {
                var originalMesh = meshGroup[m];
                Material material = null;

                // A mesh is skipped when there are no material components or when its material
                // index is outside the model's material list.
                if (this.Materials != null && this.Materials.Length != 0 && ModelMesh.InternalModel.Materials != null && ModelMesh.InternalModel.Materials.Count > originalMesh.MaterialIndex)
                {
                    var modelMaterial = ModelMesh.InternalModel.Materials[originalMesh.MaterialIndex];
                    // Prefers the component assigned to this mesh's model material. If none
                    // matches, it falls back to a fixed entry of Materials.
                    var meshMaterialName = this.Materials.Where(mmc => mmc.AsignedTo == modelMaterial).FirstOrDefault();

                    material = meshMaterialName == null ? this.Materials[A.OF.IQ(18934)].Material : meshMaterialName.Material;
                }

                if (material != null)
                {
                    // Copied into a local variable because DrawMesh takes the matrix by ref.
                    Matrix worldMatrix = this.Transform.WorldTransform;
                    originalMesh.ZOrder = cameraDistance;

                    this.RenderManager.DrawMesh(
                        originalMesh,
                        material,
                        ref worldMatrix,
                        this.Owner.IsFinalStatic,
                        null);
                }
            }
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            // Only the first call with disposing set to true gets past this check. Later calls,
            // and calls made from a finalizer, return immediately.
            if (this.disposed || !disposing)
            {
                return;
            }

            this.disposed = A.OF.IQ(18942) != 0;
        }
    }
}
