/*
 * Builds a line-list mesh that draws a chain of wires as arcs between the positions of the layout
 * elements they connect, and redraws it when asked. CreateMesh walks the chain from its start wire
 * and turns each visible wire into a run of coloured vertices. It also records, for each vertex,
 * which wire it belongs to, along with collision boxes and overall bounds. Draw rebuilds the mesh
 * when the status is Dirty, or blocks on the update event when it is Wait, and then swaps the
 * pending mesh in under a lock. Highlighting recolours one wire's vertices in place and queues a
 * new mesh that reuses the existing index buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Graphics.VertexFormats;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;
using Sympholight.Editor.AddressMapping;
using Sympholight.Wave3D.Camera;
using Sympholight.Wave3D.Geometrie;
using Sympholight.Wave3D.LayoutLayers;
using Sympholight.Wave3D.Materials;
using Sympholight.Wave3D.Utilities;
using WaveEngine.Framework;
using Torverex.Devices.Arrangement;

namespace Sympholight.Wave3D.Drawables
{
    /// <summary>
    /// Drawable component that owns the vertex data for one chain. The vertex array, vertexWires
    /// and wireStartIndices are rebuilt together by CreateVertices and must stay index-aligned.
    /// </summary>
    public class WireRenderData : Drawable3D
    {
        /// <summary>
        /// Number of vertices emitted per wire: start, segmentCount - 2 arc points, and end. Kept
        /// as float so the angle and bus-position steps divide without integer truncation.
        /// </summary>
        private readonly float segmentCount;
        /// <summary>
        /// Holds the original colours of the wire currently highlighted, one entry per vertex. A
        /// second HighlightWire call before UnhighlightWire overwrites it.
        /// </summary>
        private readonly Color[] highlightBackupColors;
        /// <summary>
        /// Signalled by CreateMesh once a mesh is ready. Reset by the Status setter; Draw blocks on
        /// it while the status is Wait.
        /// </summary>
        private readonly ManualResetEvent updateCompleted;
        private readonly WireRenderer renderer;
        private readonly ILayoutLayerManager layoutLayerManager;
        private readonly object syncRoot;
        private readonly Material material;
        private readonly Color reverseColor;
        private readonly float arcAngle;
        private Color minColor;
        private Color maxColor;
        private Mesh mesh;
        /// <summary>
        /// Mesh built off the draw path; Draw moves it into mesh under syncRoot and clears it.
        /// </summary>
        private Mesh pendingMesh;
        private WireRenderStatus status;
        private ushort[] indices;
        /// <summary>
        /// Parallel to the vertex array: the wire each vertex belongs to, or null for the two
        /// transparent gap vertices.
        /// </summary>
        private Wire[] vertexWires;
        /// <summary>
        /// Index of the first vertex emitted for each wire, used by HighlightWire and
        /// UnhighlightWire to find its run.
        /// </summary>
        private Dictionary<Wire, int> wireStartIndices;
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;

        [RequiredComponent]
        public Transform3D Transform3D;

        /// <summary>
        /// One entry per drawn wire, each with a padded bounding box; rebuilt on every
        /// CreateVertices call.
        /// </summary>
        public List<WireCollisionData> WireCollisiosDatas;
        
        private int minAddress;
        private int maxAddress;
        private VertexPositionColor[] vertices;
        private readonly IChain chain;
        private BoundingBox boundingBox;
        private BoundingBox boundingBoxTollerance;
        private float tolleranceBoundingBox;

        public WireRenderData(IChain chain, WireRenderer renderer, ILayoutLayerManager layoutLayerManager)
        {
            highlightBackupColors = new Color[CylinderModelHelperUtility.ADefinitionOfN];
            syncRoot = new object();

            material = new LineMaterial(ExtendedLayers.Tools);
            reverseColor = Color.Blue;
            arcAngle = 1.0f;
            MinColor = Color.Yellow;
            MaxColor = Color.Red;
            minAddress = 0;
            maxAddress = 4095;
            // One vertex per wire is dropped relative to the backup array length, so a wire's
            // vertices always fit into highlightBackupColors.
            segmentCount = CylinderModelHelperUtility.ADefinitionOfN - 2;
            TolleranceBoundingBox = 1;
            BoundingBox = new BoundingBox(Vector3.Zero, Vector3.Zero);
            BoundingBoxTollerance = new BoundingBox(Vector3.Zero, Vector3.Zero);

            this.renderer = renderer;
            this.layoutLayerManager = layoutLayerManager;
            updateCompleted = new ManualResetEvent(false);

            this.chain = chain;
            status = WireRenderStatus.Dirty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                updateCompleted.Dispose();
            }
        }

        public ManualResetEvent UpdatedCompleted
        {
            get
            {
                return updateCompleted;
            }
        }

        /// <summary>
        /// Setting the status resets updateCompleted, so any later Draw with status Wait blocks
        /// until CreateMesh signals it again.
        /// </summary>
        public WireRenderStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                lock (syncRoot)
                {
                    status = value;
                    updateCompleted.Reset();
                }
            }
        }

        public int MinAddress
        {
            get
            {
                return minAddress;
            }
            set
            {
                minAddress = value;
            }
        }

        public int MaxAddress
        {
            get
            {
                return maxAddress;
            }
            set
            {
                maxAddress = value;
            }
        }

        public VertexPositionColor[] Vertices
        {
            get
            {
                return vertices;
            }
            private set
            {
                vertices = value;
            }
        }

        public Color MinColor
        {
            get
            {
                return minColor;
            }
            set
            {
                minColor = value;
            }
        }

        public Color MaxColor
        {
            get
            {
                return maxColor;
            }
            set
            {
                maxColor = value;
            }
        }

        public Mesh Mesh
        {
            get
            {
                return mesh;
            }
        }

        public Wire StartWire
        {
            get
            {
                return Chain.StartWire;
            }
        }

        public IChain Chain
        {
            get
            {
                return chain;
            }
        }

        public BoundingBox BoundingBox
        {
            get
            {
                return boundingBox;
            }
            private set
            {
                boundingBox = value;
            }
        }

        public BoundingBox BoundingBoxTollerance
        {
            get
            {
                return boundingBoxTollerance;
            }
            private set
            {
                boundingBoxTollerance = value;
            }
        }

        public float TolleranceBoundingBox
        {
            get
            {
                return tolleranceBoundingBox;
            }
            set
            {
                tolleranceBoundingBox = value;
            }
        }

        public event EventHandler RefreshRequested;
        public event EventHandler Refreshed;

        /// <summary>
        /// Returns null both for out-of-range indices and for gap vertices, whose entries in
        /// vertexWires are null.
        /// </summary>
        public Wire GetWire(int verticeIndex)
        {
            if (verticeIndex < 0 || verticeIndex >= vertexWires.Length)
            {
                return null;
            }
            return vertexWires[verticeIndex];
        }
        
        /// <summary>
        /// Walks forward from the wire's first vertex while consecutive vertices still belong to
        /// it, saving each colour and painting it cyan. Wires never drawn are ignored.
        /// </summary>
        public void HighlightWire(Wire wire)
        {
            if (!wireStartIndices.TryGetValue(wire, out var index))
            {
                return;
            }

            var colorIndex = 0;
            while (vertexWires[index] == wire)
            {
                highlightBackupColors[colorIndex] = Vertices[index].Color;
                Vertices[index].Color = Color.Cyan;
                index += 1;
                colorIndex += 1;
                if (index == vertexWires.Length)
                {
                    break;
                }
            }

            // A fresh vertex buffer carries the changed colours. The old index buffer is reused
            // because the vertex count and line topology are unchanged.
            this.vertexBuffer = new VertexBuffer(VertexPositionColor.VertexFormat);
            this.vertexBuffer.SetData(this.Vertices, this.Vertices.Length);
            this.pendingMesh = new Mesh(0, this.Vertices.Length, 0, (this.indices.Length / 2), this.vertexBuffer, this.indexBuffer, PrimitiveType.LineList, (0));
        }

        /// <summary>
        /// Mirror of HighlightWire: restores the saved colours in the same order. It relies on the
        /// backup still holding this wire's colours.
        /// </summary>
        public void UnhighlightWire(Wire wire)
        {
            if (!wireStartIndices.TryGetValue(wire, out var index))
            {
                return;
            }

            var colorIndex = 0;
            while (vertexWires[index] == wire)
            {
                Vertices[index].Color = highlightBackupColors[colorIndex];
                index += 1;
                colorIndex += 1;
                if (index == vertexWires.Length)
                {
                    break;
                }
            }

            vertexBuffer = new VertexBuffer(VertexPositionColor.VertexFormat);
            vertexBuffer.SetData(Vertices, Vertices.Length);
            pendingMesh = new Mesh(0, Vertices.Length, 0, indices.Length / 2, vertexBuffer, indexBuffer, PrimitiveType.LineList, 0);
        }

        /// <summary>
        /// Delegates to the parameterless overload, so a request for any wire rebuilds the whole
        /// chain.
        /// </summary>
        public void RequestRefresMesh(Wire startWire)
        {
            RequestRefresMesh();
        }
        
        /// <summary>
        /// Marks the mesh dirty and notifies listeners. The status field is written directly here,
        /// so unlike the Status setter it does not reset updateCompleted.
        /// </summary>
        public void RequestRefresMesh()
        {
            lock (syncRoot)
            {
                status = WireRenderStatus.Dirty;
            }
            RefreshRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds vertices, indices and buffers outside the lock, then publishes the pending mesh
        /// and the Ready status together under syncRoot. It signals Refreshed and updateCompleted
        /// only afterwards, so waiters see a finished mesh.
        /// </summary>
        public void CreateMesh(CancellationToken token)
        {
            Vertices = this.CreateVertices(token);
            indices = CreateIndices(Vertices.Length);
            vertexBuffer = new VertexBuffer(VertexPositionColor.VertexFormat);
            vertexBuffer.SetData(Vertices, Vertices.Length);
            indexBuffer = new IndexBuffer(indices);

            lock (syncRoot)
            {
                pendingMesh = new Mesh(0, Vertices.Length, 0, indices.Length / 2, vertexBuffer, indexBuffer, PrimitiveType.LineList, 0);
                status = WireRenderStatus.Ready;
            }
            Refreshed?.Invoke(this, EventArgs.Empty);
            updateCompleted.Set();
        }

        /// <summary>
        /// Called per frame. Nothing is drawn while the renderer's Render flag is off.
        /// </summary>
        public override void Draw(TimeSpan gameTime)
        {
            if (!renderer.Render)
            {
                return;
            }
            // A Dirty chain is rebuilt synchronously on the draw path with a token that is never
            // cancelled.
            if (status == WireRenderStatus.Dirty)
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    CreateMesh(tokenSource.Token);
                }
            }
            else if (status == WireRenderStatus.Wait)
            {
                // Wait means another caller is building the mesh; block until CreateMesh sets the
                // event.
                updateCompleted.WaitOne();
            }
            // The swap happens under syncRoot so that a concurrent CreateMesh or highlight cannot
            // replace pendingMesh between the read and the clear.
            if (pendingMesh != null)
            {
                lock (syncRoot)
                {
                    mesh = pendingMesh;
                    pendingMesh = null;
                }
            }
            var worldTransform = Transform3D.WorldTransform;
            base.RenderManager.DrawMesh(mesh, material, ref worldTransform);
        }

        /// <summary>
        /// Produces one vertex run per visible wire, colour-coded by bus position. Invisible
        /// stretches are bridged by a transparent line. Returns an empty array when cancelled, when
        /// no wire is visible, or when the first source device is not in the layout; in those cases
        /// vertexWires and the bounds keep their previous values.
        /// </summary>
        private VertexPositionColor[] CreateVertices(CancellationToken token)
        {
            Vector3? gapStart = null;
            WireCollisiosDatas = new List<WireCollisionData>();
            var vertexList = new List<VertexPositionColor>();
            var wireList = new List<Wire>();
            wireStartIndices = new Dictionary<Wire, int>();
            // Leading wires whose source or target is hidden are skipped, so drawing starts at the
            // first fully visible wire.
            var wire = this.StartWire;
            var layout = this.StartWire.Chain.Layout;
            while (wire != null && (!layoutLayerManager.IsVisible(wire.SourceID) || !layoutLayerManager.IsVisible(wire.TargetID)) && !token.IsCancellationRequested) wire = wire.Next;

            if (token.IsCancellationRequested)
            {
                return new VertexPositionColor[0];
            }
            if (wire == null)
            {
                return new VertexPositionColor[0];
            }
            int index;
            if (layout.DeviceToIndex.TryGetValue(wire.SourceID, out index))
            {
                var element = layout.Elements[index];
                // Element positions are divided by 10 to convert layout coordinates into scene
                // units.
                var start = new Vector3((float)(element.PosX), (float)(element.PosY), (float)(element.PosZ)) / 10;
                // Sentinel extremes, so the first ExpandBounds call replaces both min and max.
                var min = new Vector3(10000);
                var max = new Vector3((-10000));
                var vertexIndex = 0;
                while (wire != null && !token.IsCancellationRequested)
                {
                    // The return value is ignored; a missing target leaves index at 0, the default
                    // for an out parameter.
                    layout.DeviceToIndex.TryGetValue(wire.TargetID, out index);
                    element = layout.Elements[index];
                    var end = new Vector3((float)(element.PosX), (float)(element.PosY), (float)(element.PosZ)) / 10;
                    // A hidden endpoint starts or extends a gap: gapStart keeps the first hidden
                    // start, and start advances so the next visible wire begins at the right
                    // place.
                    if (!layoutLayerManager.IsVisible(wire.TargetID) || !layoutLayerManager.IsVisible(wire.SourceID))
                    {
                        if (!gapStart.HasValue)
                        {
                            gapStart = start;
                        }
                        start = end;
                        wire = wire.Next;
                    }
                    else
                    {
                        // Closing a gap emits two transparent vertices. The connecting line
                        // segments from the previous wire to this one then draw invisibly.
                        if (gapStart.HasValue)
                        {
                            vertexList.Add(new VertexPositionColor(gapStart.Value, Color.Transparent));
                            wireList.Add(null);
                            vertexIndex += 1;
                            vertexList.Add(new VertexPositionColor(start, Color.Transparent));
                            wireList.Add(null);
                            vertexIndex += 1;
                            gapStart = null;
                        }
                        // A wire running from a higher to a lower bus position is drawn entirely
                        // in reverseColor instead of the min-to-max gradient.
                        var sourceIsAccessor = wire.SourceAccessor.PositionOnBus > wire.TargetAccessor.PositionOnBus;
                        var wireCollisionData = default(WireCollisionData);
                        var wireMin = new Vector3(10000);
                        var wireMax = new Vector3((-10000));
                        ExpandBounds(start, ref min, ref max);
                        ExpandBounds(start, ref wireMin, ref wireMax);
                        vertexList.Add(new VertexPositionColor(start, this.GetColor(wire.SourceAccessor.PositionOnBus, sourceIsAccessor)));
                        wireList.Add(wire);
                        if (!wireStartIndices.ContainsKey(wire))
                        {
                            wireStartIndices.Add(wire, vertexIndex);
                        }
                        vertexIndex += 1;
                        var direction = end - start;
                        // Radius of a circle whose arc of arcAngle radians spans the chord. For a
                        // chord of length 2 and arcAngle 1: 2 / (2·sin 0.5) ≈ 2.086.
                        var radius = (float)(direction.Length() / (2.0 * System.Math.Sin(this.arcAngle / 2f)));
                        // Base angle of the isosceles triangle formed by the chord and the two
                        // radii: (π − 1) / 2 ≈ 1.071 for arcAngle 1.
                        var baseAngle = (float)(System.Math.PI - this.arcAngle) / 2f;
                        var toCenterFromStart = Vector3.Transform(direction, Quaternion.CreateFromYawPitchRoll(0.0f, 0.0f, baseAngle));
                        var toCenterFromEnd = Vector3.Transform(direction, Quaternion.CreateFromYawPitchRoll(0.0f, 0.0f, (-baseAngle)));
                        // Rotating the chord by ±baseAngle about Z gives rays from start and end
                        // toward the circle centre; their crossing is the centre.
                        var rayIntersection = MathEx.GetIntersectionOfVectorAndVector(start, toCenterFromStart, end, toCenterFromEnd);
                        // If the rays do not meet, the end ray is tilted by +2 in Z and
                        // intersected again before giving up with an exception.
                        if (!rayIntersection.HasValue)
                        {
                            rayIntersection = MathEx.GetIntersectionOfVectorAndVector(start, toCenterFromStart, end, toCenterFromEnd + new Vector3(0, 0, 2));
                        }
                        if (!rayIntersection.HasValue)
                        {
                            throw new Exception(Language.ray_intersection_like_this_must_not_exist);
                        }
                        var center = rayIntersection.Value;
                        // The arc is sampled in the local XY plane from π − arcAngle/2 across
                        // arcAngle radians, in segmentCount steps.
                        var startAngle = (float)((System.Math.PI - (this.arcAngle / 2)));
                        var angleStep = this.arcAngle / this.segmentCount;
                        var angle = startAngle + angleStep;
                        // The colour position moves linearly from source to target bus position.
                        // For example, from 0.2 to 0.8 each point advances by 0.6 / segmentCount.
                        var positionStep = (wire.TargetAccessor.PositionOnBus - wire.SourceAccessor.PositionOnBus) / this.segmentCount;
                        var position = wire.SourceAccessor.PositionOnBus + positionStep;
                        // Rotates the XY-plane arc so it faces along the chord direction. A chord
                        // with zero X uses a rotation the other way and a look-at direction
                        // shifted by −1 in Z.
                        var matrix = Matrix.CreateRotationY((float)(System.Math.PI / 2)) * Matrix.Invert(Matrix.CreateLookAt(Vector3.Zero, direction, Vector3.Up));
                        if (direction.X.Equal(0))
                        {
                            matrix = Matrix.CreateRotationY(((float)(((float)(System.Math.PI / 2) * (-1)))))
                                * Matrix.Invert(Matrix.CreateLookAt(Vector3.Zero, direction + new Vector3(0, 0, (-1)), Vector3.Up));
                        }

                        // The transformed arc start is compared with the real start, and that
                        // offset is appended as a translation so the arc begins exactly at start.
                        var arcStart = center + new Vector3((float)System.Math.Cos(startAngle) * radius, (float)System.Math.Sin(startAngle) * radius, (0));
                        arcStart = Vector3.Transform(arcStart, matrix);
                        var offset = start - arcStart;
                        matrix *= Matrix.CreateTranslation(offset);
                        // Once the list nears the 4095-vertex cap, the walk ends here. This wire's
                        // start vertex is already added, but none of its arc or end vertices are.
                        if (vertexList.Count >= (4095 - this.segmentCount - 2))
                        {
                            wire = null;
                            continue;
                        }
                        // StartIndex is taken after the start vertex was added, so it points at
                        // the wire's first inner arc vertex.
                        wireCollisionData.StartIndex = vertexIndex;
                        wireCollisionData.Length = (int)this.segmentCount;
                        // Emits segmentCount − 2 inner points; with the start and end vertices,
                        // each wire contributes exactly segmentCount vertices.
                        for (var segment = 1; segment < this.segmentCount - 1; segment += 1)
                        {
                            var point = center + new Vector3((float)System.Math.Cos(angle) * radius, (float)System.Math.Sin(angle) * radius, (0));
                            point = Vector3.Transform(point, matrix);
                            ExpandBounds(point, ref min, ref max);
                            ExpandBounds(point, ref wireMin, ref wireMax);
                            vertexList.Add(new VertexPositionColor(point, this.GetColor(position, sourceIsAccessor)));
                            wireList.Add(wire);
                            if (!wireStartIndices.ContainsKey(wire))
                            {
                                wireStartIndices.Add(wire, vertexIndex);
                            }
                            vertexIndex += 1;
                            angle += angleStep;
                            position += positionStep;
                        }
                        ExpandBounds(end, ref min, ref max);
                        ExpandBounds(end, ref wireMin, ref wireMax);
                        vertexList.Add(new VertexPositionColor(end, this.GetColor(wire.TargetAccessor.PositionOnBus, sourceIsAccessor)));
                        wireList.Add(wire);
                        if (!wireStartIndices.ContainsKey(wire))
                        {
                            wireStartIndices.Add(wire, vertexIndex);
                        }
                        vertexIndex += 1;
                        // The per-wire box is padded on every side by TolleranceBoundingBox, like
                        // the chain-wide BoundingBoxTollerance.
                        wireCollisionData.BoundingBox = new BoundingBox(wireMin - new Vector3(TolleranceBoundingBox), wireMax + new Vector3(TolleranceBoundingBox));
                        WireCollisiosDatas.Add(wireCollisionData);
                        start = end;
                        wire = wire.Next;
                    }
                }
                // A cancelled walk discards everything built so far, leaving the bounds and
                // vertexWires from the previous build.
                if (token.IsCancellationRequested)
                {
                    return new VertexPositionColor[0];
                }
                BoundingBox = new BoundingBox(min, max);
                BoundingBoxTollerance = new BoundingBox(min - new Vector3(TolleranceBoundingBox), max + new Vector3(TolleranceBoundingBox));
                vertexWires = wireList.ToArray();
            }
            return vertexList.ToArray();
        }

        /// <summary>
        /// Grows min and max componentwise so that they enclose the point; each axis is checked on
        /// its own.
        /// </summary>
        private static void ExpandBounds(Vector3 point, ref Vector3 min, ref Vector3 max)
        {
            if (point.X < min.X)
            {
                min.X = point.X;
            }
            if (point.X > max.X)
            {
                max.X = point.X;
            }
            if (point.Y < min.Y)
            {
                min.Y = point.Y;
            }
            if (point.Y > max.Y)
            {
                max.Y = point.Y;
            }
            if (point.Z < min.Z)
            {
                min.Z = point.Z;
            }
            if (point.Z > max.Z)
            {
                max.Z = point.Z;
            }
        }

        /// <summary>
        /// Linear blend between minColor and maxColor. Position 0.25 gives 0.75·minColor +
        /// 0.25·maxColor; reversed wires ignore position.
        /// </summary>
        private Color GetColor(float position, bool reversed)
        {
            if (reversed)
            {
                return reverseColor;
            }
            return (minColor * (1 - position)) + (maxColor * position);
        }

        /// <summary>
        /// Joins every consecutive pair of vertices into one line, so n vertices give n − 1 lines.
        /// For n = 3 the result is {0, 1, 1, 2}, and zero vertices give an empty array.
        /// </summary>
        private static ushort[] CreateIndices(int vertexCount)
        {
            if (vertexCount == 0)
            {
                return new ushort[0];
            }
            // Two indices per line, matching the indices.Length / 2 primitive count passed to each
            // Mesh.
            var indices = new ushort[(vertexCount - 1) * 2];
            for (ushort i = 0; i < indices.Length / 2; i = (ushort)(i + 1))
            {
                indices[i * 2] = i;
                indices[i * 2 + 1] = (ushort)(i + 1);
            }
            return indices;
        }
    }
}
