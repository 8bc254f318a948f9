using WaveEngine.Common.Graphics;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using Sympholight.Wave3D.Geometrie;

namespace Sympholight.Wave3D.Meshes;
/// <summary>
/// Diese Klasse stellt eine Geometrie zur Verfügung, deren Geometrie aus dem 
/// Vektor einer reinen Linie zusammengebaut wird.
/// </summary>
public class ArrowMesh : global::WaveEngine.Components.Graphics3D.MeshComponent {

    /// <summary>
    /// Dicke der Geometrie.
    /// </summary>
    private float geometrieWidth;

    /// <summary>
    /// Länge der Geometrie.
    /// </summary>
    private float geometrieLength;

    /// <summary>
    /// Dicke der Linie.
    /// </summary>
    private float lineWidth;

    /// <summary>
    /// Länge der Linie.
    /// </summary>
    private float lineLength;

    /// <summary>
    /// Konstruktor der ArrowMesh Klasse.
    /// </summary>
    public ArrowMesh() : base() { }

    /// <summary>
    /// Definiert die Länge der Geometrie.
    /// </summary>
    public float GeometrieLength {
        get {
            return this.geometrieLength;
        }
        set {
            this.geometrieLength = value;
            // Every setter rebuilds the whole mesh immediately, so setting all four sizes in
            // sequence builds the arrow four times.
            this.GenerateCapsule();
        }
    }

    /// <summary>
    /// Definiert die Dicke der Geometrie.
    /// </summary>
    public float GeometrieWidth {
        get {
            return this.geometrieWidth;
        }
        set {
            this.geometrieWidth = value;
            this.GenerateCapsule();
        }
    }

    /// <summary>
    /// Definiert die Länge der Linie.
    /// </summary>
    public float LineLength {
        get {
            return this.lineLength;
        }
        set {
            this.lineLength = value;
            this.GenerateCapsule();
        }
    }

    /// <summary>
    /// Definiert die Dicke der Linie.
    /// </summary>
    public float LineWidth {
        get {
            return this.lineWidth;
        }
        set {
            this.lineWidth = value;
            this.GenerateCapsule();
        }
    }

    /// <summary>
    /// Initialisierung des ArrowMesh.
    /// </summary>
    protected override void DefaultValues() {
        base.DefaultValues();
        // The fields are written directly rather than through the properties, so no mesh is built
        // before Initialize runs.
        this.geometrieWidth = 1f;
        this.geometrieLength = 1f;
        this.lineWidth = 1f;
        this.lineLength = 1f;

    }

    /// <summary>
    /// Setzt den Namen des Models und bildet die neue Geometrie.
    /// </summary>
    protected override void Initialize() {
        // The name is set before the first build so the generated model carries it.
        this.ModelMeshName = "Arrow";
        this.GenerateCapsule();
    }

    /// <summary>
    /// Diese Methode generiert die Geometrie des Pfeils.
    /// </summary>
    protected void GenerateCapsule() {

        // Any previous model is unloaded and cleared before a new one is built, so each rebuild
        // releases the old graphics resources instead of leaving them alongside the replacement.
        if (this.InternalModel != null) {

            this.InternalModel.Unload();
            this.InternalModel = null;
        }

        this.InternalModel = new InternalStaticModel();
        // The arrow is built from all four current values, so changing one property keeps the
        // other three as they were.
        this.InternalModel.FromPrimitive(WaveServices.GraphicsDevice, new Arrow(geometrieLength, geometrieWidth, lineLength, lineWidth));

        // Listeners are notified only after the new model exists, so a refresh always reads the
        // rebuilt arrow.
        this.ThrowRefreshEvent();
    }

}
