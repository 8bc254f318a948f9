using WaveEngine.Components.Graphics3D;

namespace Sympholight.Wave3D.Materials;

/// <summary>
/// Materialkomponente für das Teapot-Mesh.
/// </summary>
internal sealed class TeapotMaterial : MaterialComponent
{
    /// <summary>
    /// Adds no material settings of its own beyond the base component.
    /// </summary>
    public TeapotMaterial()
    {
    }
}
