/*
 * Builds and draws a rectangular line grid from the configuration's grid size, cell size, position
 * and colors, and snaps positions onto its cell lines. The constructor subscribes to configuration
 * events and creates the entity that owns this drawable. A setting or color change only marks the
 * grid dirty, and the next Draw rebuilds the vertex, index and mesh data in BuildMesh.
 * GetGridVertexData lays vertices around the rectangle's border, and GetGridIndices pairs opposite
 * border vertices into lines, so both depend on the same FieldsCount. Dispose removes the
 * constructor's event subscriptions.
 */
using System;
using Sympholight.Wave3D.Materials;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using VertexPositionColor = WaveEngine.Common.Graphics.VertexFormats.VertexPositionColor;
using Sympholight.Interfaces.Wave3D.Config;

namespace Sympholight.Wave3D
{
    /// <summary>
    /// Provides a grid for orientation in 3D space on the floor.
    /// </summary>
    public class Grid : Drawable3D
    {
        /// <summary>
        /// Source of grid size, cell size, position, snapping flag and colors; read again on every
        /// rebuild and snap.
        /// </summary>
        private readonly IWaveCanvasConfiguration _configuration;

        [RequiredComponent]
        public Transform3D Transform3D;

        private Mesh _gridLines;
        private Color _axeXAxisColor;
        private Color _axeYAxisColor;
        private Color _axeZAxisColor;
        private Color _borderColor;
        private Color _gridColor;
        private Color _gridHighlightColor;

        /// <summary>
        /// Cells per axis, made even by NumberOfCellsAway; set during each rebuild and read by
        /// GetGridIndices.
        /// </summary>
        private Vector3 _fieldsCount;
        /// <summary>
        /// Set by property changes and configuration events, cleared by BuildMesh, so Draw rebuilds
        /// once per batch of changes.
        /// </summary>
        private bool _dirty;
        private Material _mat;
        private readonly Entity _entity;

        public Grid(IWaveCanvasConfiguration configuration) : base("Sympholight-3D-Grid")
        {
            _configuration = configuration;
            _configuration.Settings.GridSizeChanged += GridSizeChanged;
            _configuration.Settings.GridCellSizeChanged += GridSizeChanged;
            _configuration.Settings.GridPositionChanged += GridSizeChanged;
            _configuration.Colors.GridColorChanged += ConfigurationOnColorChanged;
            _configuration.Colors.GridHighlightColorChanged += ConfigurationOnColorChanged;
            _configuration.Colors.BorderColorChanged += ConfigurationOnColorChanged;
            _dirty = true;
            FieldsCount = Vector3.One;
            // The border starts in the highlight color and takes the configured BorderColor only
            // after a color event.
            BorderColor = _configuration.Colors.GridHighlightColor;
            GridColor = _configuration.Colors.GridColor;
            GridHighlightColor = _configuration.Colors.GridHighlightColor;
            AxeXColor = Color.Green;
            AxeYColor = Color.Blue;
            AxeZColor = Color.Red;
            // CreateEntity attaches this instance as a component of a new entity, which supplies
            // the required Transform3D.
            _entity = CreateEntity();
        }

        private void ConfigurationOnColorChanged(object sender, EventArgs e)
        {
            BorderColor = _configuration.Colors.BorderColor;
            GridColor = _configuration.Colors.GridColor;
            GridHighlightColor = _configuration.Colors.GridHighlightColor;
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes only on explicit disposal, undoing the six subscriptions made in the
            // constructor.
            if (disposing)
            {
                _configuration.Settings.GridSizeChanged -= GridSizeChanged;
                _configuration.Settings.GridCellSizeChanged -= GridSizeChanged;
                _configuration.Settings.GridPositionChanged -= GridSizeChanged;
                _configuration.Colors.GridColorChanged -= ConfigurationOnColorChanged;
                _configuration.Colors.GridHighlightColorChanged -= ConfigurationOnColorChanged;
                _configuration.Colors.BorderColorChanged -= ConfigurationOnColorChanged;
            }
        }

        public Color AxeXColor
        {
            get => _axeXAxisColor;
            set
            {
                // An equal color returns early so it does not force a mesh rebuild; the other
                // color setters follow the same rule.
                if (_axeXAxisColor.Equals(value))
                {
                    return;
                }
                _axeXAxisColor = value;
                _dirty = true;
            }
        }

        public Color AxeYColor
        {
            get => _axeYAxisColor;
            set
            {
                if (_axeYAxisColor.Equals(value))
                {
                    return;
                }
                _axeYAxisColor = value;
                _dirty = true;
            }
        }

        public Color AxeZColor
        {
            get => _axeZAxisColor;
            set
            {
                if (_axeZAxisColor.Equals(value))
                {
                    return;
                }
                _axeZAxisColor = value;
                _dirty = true;
            }
        }

        public Color BorderColor
        {
            get => _borderColor;
            set
            {
                if (_borderColor.Equals(value))
                {
                    return;
                }
                _borderColor = value;
                _dirty = true;
            }
        }

        public Entity Entity => _entity;

        public Vector3 FieldsCount
        {
            get => _fieldsCount;
            private set
            {
                // Marks dirty even for an unchanged value; BuildMesh clears the flag only after
                // GetGridVertexData has set this property.
                _fieldsCount = value;
                _dirty = true;
            }
        }

        public Vector3 GridSize => _configuration.Settings.GridSize;

        public Vector3 GridCellSize => _configuration.Settings.GridCellSize;

        public Color GridColor
        {
            get => _gridColor;
            set
            {
                if (_gridColor.Equals(value))
                {
                    return;
                }
                _gridColor = value;
                _dirty = true;
            }
        }

        public Color GridHighlightColor
        {
            get => _gridHighlightColor;
            set
            {
                if (_gridHighlightColor.Equals(value))
                {
                    return;
                }
                _gridHighlightColor = value;
                _dirty = true;
            }
        }

        public Entity CreateEntity()
        {
            // The vertices lie in the local XY plane at the grid position's Z, and the -90 degree
            // X rotation turns that plane.
            return new Entity("Sympholight-3D-GridEntity-" + MyScene.GetID().ToString())
                .AddComponent(new Transform3D()
                {
                    Position = new Vector3(0, 0, 0),
                    Rotation = new Vector3(-90, 0, 0)
                })
                .AddComponent(this);
        }

        /// <summary>
        /// Snaps only the axes whose component in axis has magnitude 1 or more, rounding each to
        /// the nearest grid line measured from GridPosition.
        /// </summary>
        public Vector3 SnapToGrid(Vector3 position, Vector3 axis)
        {
            if (!_configuration.Settings.SnapToGrid)
            {
                return position;
            }

            position -= _configuration.Settings.GridPosition;
            // Float % keeps the sign of the dividend, so positions below GridPosition give a
            // negative remainder; a zero cell size gives NaN.
            Vector3 dif = new Vector3(
                position.X % GridCellSize.X,
                position.Y % GridCellSize.Y,
                position.Z % GridCellSize.Z
            );

            // A NaN remainder or an axis masked out by the axis vector leaves that component
            // unchanged.
            if (float.IsNaN(dif.X) | Math.Abs(axis.X) < 1)
            {
                dif.X = 0;
            }
            if (float.IsNaN(dif.Y) | Math.Abs(axis.Y) < 1)
            {
                dif.Y = 0;
            }
            if (float.IsNaN(dif.Z) || Math.Abs(axis.Z) < 1)
            {
                dif.Z = 0;
            }
            Vector3 isNegative = Vector3.One;
            if (dif.X < 0)
            {
                isNegative.X = -1;
            }
            if (dif.Y < 0)
            {
                isNegative.Y = -1;
            }
            if (dif.Z < 0)
            {
                isNegative.Z = -1;
            }

            // Subtracting the remainder moves toward the line nearer zero; a remainder over half a
            // cell then steps one cell further in its sign. With cell 1: 2.7 becomes 3.0, -2.7
            // becomes -3.0, 2.5 becomes 2.0.
            position -= dif;
            if (Math.Abs(dif.X) > GridCellSize.X / 2)
            {
                position.X += isNegative.X * _configuration.Settings.GridCellSize.X;
            }
            if (Math.Abs(dif.Y) > GridCellSize.Y / 2)
            {
                position.Y += isNegative.Y * _configuration.Settings.GridCellSize.Y;
            }
            if (Math.Abs(dif.Z) > GridCellSize.Z / 2)
            {
                position.Z += isNegative.Z * _configuration.Settings.GridCellSize.Z;
            }
            position += _configuration.Settings.GridPosition;
            return position;
        }

        public Vector3 SnapToGrid(Vector3 position)
        {
            if (!_configuration.Settings.SnapToGrid)
            {
                return position;
            }

            position -= _configuration.Settings.GridPosition;
            Vector3 dif = new Vector3(
                position.X % GridCellSize.X,
                position.Y % GridCellSize.Y,
                position.Z % GridCellSize.Z
            );

            if (float.IsNaN(dif.X))
            {
                dif.X = 0;
            }
            if (float.IsNaN(dif.Y))
            {
                dif.Y = 0;
            }
            if (float.IsNaN(dif.Z))
            {
                dif.Z = 0;
            }

            // Only positive remainders above half a cell become a step up: with cell 1, 2.7 has
            // remainder 0.7, turned into -0.3, giving 3.0. Negative remainders are subtracted
            // unchanged, so -2.7 and -2.2 both move to -2.0.
            if (dif.X > GridCellSize.X / 2)
            {
                dif.X -= GridCellSize.X;
            }
            if (dif.Y > GridCellSize.Y / 2)
            {
                dif.Y -= GridCellSize.Y;
            }
            if (dif.Z > GridCellSize.Z / 2)
            {
                dif.Z -= GridCellSize.Z;
            }
            position -= dif;
            position += _configuration.Settings.GridPosition;
            return position;
        }

        /// <summary>
        /// Same rounding as the three-axis overload for X only; Y and Z pass through because their
        /// remainder is zero.
        /// </summary>
        public Vector3 SnapToGridX(Vector3 position)
        {
            if (!_configuration.Settings.SnapToGrid)
            {
                return position;
            }

            position -= _configuration.Settings.GridPosition;
            Vector3 dif = new Vector3(
                position.X % GridCellSize.X,
                0,
                0
            );

            if (float.IsNaN(dif.X))
            {
                dif.X = 0;
            }

            if (dif.X > GridCellSize.X / 2)
            {
                dif.X -= GridCellSize.X;
            }
            position -= dif;
            position += _configuration.Settings.GridPosition;
            return position;
        }

        /// <summary>
        /// Y-only counterpart of SnapToGridX.
        /// </summary>
        public Vector3 SnapToGridY(Vector3 position)
        {
            if (!_configuration.Settings.SnapToGrid)
            {
                return position;
            }

            position -= _configuration.Settings.GridPosition;
            Vector3 dif = new Vector3(
                0,
                position.Y % GridCellSize.Y,
                0
            );

            if (float.IsNaN(dif.Y))
            {
                dif.Y = 0;
            }

            if (dif.Y > GridCellSize.Y / 2)
            {
                dif.Y -= GridCellSize.Y;
            }
            position -= dif;
            position += _configuration.Settings.GridPosition;
            return position;
        }

        /// <summary>
        /// Z-only counterpart of SnapToGridX.
        /// </summary>
        public Vector3 SnapToGridZ(Vector3 position)
        {
            if (!_configuration.Settings.SnapToGrid)
            {
                return position;
            }

            position -= _configuration.Settings.GridPosition;
            Vector3 dif = new Vector3(
                0,
                0,
                position.Z % GridCellSize.Z
            );

            if (float.IsNaN(dif.Z))
            {
                dif.Z = 0;
            }

            if (dif.Z > GridCellSize.Z / 2)
            {
                dif.Z -= GridCellSize.Z;
            }
            position -= dif;
            position += _configuration.Settings.GridPosition;
            return position;
        }

        public override void Draw(TimeSpan gameTime)
        {
            // Rebuilding lazily here means several changes between frames cost one rebuild.
            if (_dirty)
            {
                BuildMesh();
            }

            // Null until a build produces vertex data; an empty build leaves any earlier mesh in
            // place.
            if (_gridLines != null)
            {
                Matrix transform = Transform3D.WorldTransform;
                RenderManager.DrawMesh(_gridLines, _mat, ref transform);
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Snaps the entity's own position, under the current snap setting, before the first
            // mesh is built.
            Transform3D.Position = SnapToGrid(Transform3D.Position);
            BuildMesh();
        }

        #region Private Methods

        private void GridSizeChanged(object sender, EventArgs e)
        {
            // Shared by the size, cell size and position events; the rebuild happens on the next
            // Draw.
            _dirty = true;
        }

        private void BuildMesh()
        {
            VertexPositionColor[] vertexData = GetGridVertexData();
            // No vertices means zero cells on both axes; the flag is still cleared so Draw does
            // not retry every frame.
            if (vertexData == null)
            {
                _dirty = false;
                return;
            }
            ushort[] indexes = GetGridIndices();

            VertexBuffer vertexBuffer = new VertexBuffer(VertexPositionColor.VertexFormat);
            vertexBuffer.SetData(vertexData, vertexData.Length);

            IndexBuffer indexBuffer = new IndexBuffer(indexes);

            // A line list uses two indices per line, so the primitive count is half the index
            // count.
            _gridLines = new Mesh(0, vertexData.Length, 0, indexes.Length / 2, vertexBuffer,
                indexBuffer, PrimitiveType.LineList, 0);

            _mat = new LineMaterial(DefaultLayers.Opaque);
            _dirty = false;
        }

        private Vector3 GetGridSizeToBuild()
        {
            // Cell counts are capped at one million per axis and turned back into an extent of
            // whole, even cells: GridSize 10 with cell size 3 gives 3.33, rounded to 3, made even
            // to 4, extent 12.
            var gridSizeToBuild = NumberOfCellsAway(GridSize, GridCellSize);
            float cap = 1000000f;
            if (gridSizeToBuild.X >= cap)
            {
                gridSizeToBuild.X = cap;
            }
            if (gridSizeToBuild.Y >= cap)
            {
                gridSizeToBuild.Y = cap;
            }
            if (gridSizeToBuild.Z >= cap)
            {
                gridSizeToBuild.Z = cap;
            }
            return (_configuration.Settings.GridCellSize * gridSizeToBuild);
        }

        /// <summary>
        /// Divides per axis, rounds halves away from zero, then adds the remainder mod 2 to make it
        /// even: 2.5 rounds to 3 and becomes 4, 3.5 rounds to 4 and stays, -3 becomes -4.
        /// </summary>
        private static Vector3 NumberOfCellsAway(Vector3 a, Vector3 b)
        {
            Vector3 c = a / b;
            c.X = (float)Math.Round(c.X, MidpointRounding.AwayFromZero);
            c.Y = (float)Math.Round(c.Y, MidpointRounding.AwayFromZero);
            c.Z = (float)Math.Round(c.Z, MidpointRounding.AwayFromZero);
            c.X += (c.X % 2);
            c.Y += (c.Y % 2);
            c.Z += (c.Z % 2);
            return c;
        }

        private VertexPositionColor[] GetGridVertexData()
        {
            Vector3 gridSizeToBuild = GetGridSizeToBuild();

            // Dividing the even-cell extent by the cell size returns the same even counts, kept in
            // FieldsCount for GetGridIndices.
            FieldsCount = NumberOfCellsAway(gridSizeToBuild, _configuration.Settings.GridCellSize);
            int FieldsCountXint = (int)FieldsCount.X;
            int FieldsCountYint = (int)FieldsCount.Y;
            int centerLineIndex = 0;
            // The vertex array has four runs around the border: [0,X) bottom edge rightwards,
            // [X,X+Y) right edge upwards, [X+Y,2X+Y) top edge leftwards, [2X+Y,2X+2Y) left edge
            // downwards. Each run starts at a corner.
            int indexToFirstEndPoint = FieldsCountXint;
            int indexToSecEndPoint = FieldsCountXint + FieldsCountYint;
            int indexToSecEndPointTwo = FieldsCountXint * 2 + FieldsCountYint;

            // Zero cells on both axes give an empty array and a null result.
            VertexPositionColor[] gridLines = new VertexPositionColor[(FieldsCountXint + FieldsCountYint) * 2];

            if (gridLines.Length == 0)
            {
                return null;
            }

            Vector3 gridPosition = _configuration.Settings.GridPosition;
            // For 4 cells of size 1, rightDown is 2 (the border) and leftUp starts there too, then
            // steps one cell inward per line.
            Vector3 leftUp = FieldsCount / 2f * GridCellSize;
            Vector3 rightDown = FieldsCount / 2f * GridCellSize;
            // leftUp.X walks from +half toward -half, so bottom vertices take -leftUp.X (rising)
            // and top vertices +leftUp.X (falling).
            for (int i = 0; i < FieldsCount.X; i++)
            {
                gridLines[i] = GetLine(new Vector3(-leftUp.X + gridPosition.X, -rightDown.Y + gridPosition.Y, gridPosition.Z),
                    GetColor(i, FieldsCountXint, true));
                gridLines[i + indexToSecEndPoint] = GetLine(new Vector3(leftUp.X + gridPosition.X, rightDown.Y + gridPosition.Y, gridPosition.Z),
                    GetColor(i, FieldsCountXint));
                leftUp.X -= GridCellSize.X;
            }
            // Same walk for Y: right-edge vertices take -leftUp.Y going up, left-edge vertices
            // +leftUp.Y going down.
            for (int i = 0; i < FieldsCount.Y; i++)
            {
                gridLines[i + indexToFirstEndPoint] = GetLine(new Vector3(rightDown.X + gridPosition.X, -leftUp.Y + gridPosition.Y, gridPosition.Z),
                    GetColor(i, FieldsCountYint));
                gridLines[i + indexToSecEndPointTwo] = GetLine(new Vector3(-rightDown.X + gridPosition.X, leftUp.Y + gridPosition.Y, gridPosition.Z),
                    GetColor(i, FieldsCountYint, true));
                leftUp.Y -= GridCellSize.Y;
            }
            // Rewrites the four corner vertices, already placed by the loops, so they take
            // BorderColor.
            gridLines[centerLineIndex] = GetLine(new Vector3(-rightDown.X + gridPosition.X, -rightDown.Y + gridPosition.Y, gridPosition.Z),
                BorderColor);
            gridLines[indexToFirstEndPoint] = GetLine(new Vector3(rightDown.X + gridPosition.X, -rightDown.Y + gridPosition.Y, gridPosition.Z),
                BorderColor);
            gridLines[indexToSecEndPoint] = GetLine(new Vector3(rightDown.X + gridPosition.X, rightDown.Y + gridPosition.Y, gridPosition.Z),
                BorderColor);
            gridLines[indexToSecEndPointTwo] = GetLine(new Vector3(-rightDown.X + gridPosition.X, rightDown.Y + gridPosition.Y, gridPosition.Z),
                BorderColor);

            return gridLines;
        }

        private Color GetColor(int i, int count, bool axis = false)
        {
            // Index count/2 is the center line; with count 10 that is i 5, and i 0, at distance 5,
            // gets the highlight color.
            int center = count / 2;
            if (i == center)
            {
                // Bottom and left runs pass axis true and get AxeXColor at the center; top and
                // right runs get AxeYColor.
                return axis ? AxeXColor : AxeYColor;
            }
            if (Math.Abs(center - i) % 5 == 0)
            {
                return GridHighlightColor;
            }
            return GridColor;
        }

        private VertexPositionColor GetLine(Vector3 pos, Color? color = default(Color?))
        {
            // Every caller here passes a color; a missing one falls back to GridColor.
            if (color == null)
            {
                color = GridColor;
            }
            return new VertexPositionColor(pos, color.Value);
        }

        private ushort[] GetGridIndices()
        {   //Each vertex id equals its array index
            ushort bound1 = (ushort)FieldsCount.X;
            ushort bound2 = (ushort)FieldsCount.Y;
            ushort centerPoint = (ushort)((bound1 * 2) + bound2);
            ushort triVerts = (ushort)(bound1 * 2 + bound2 * 2);
            // Holds X+1 plus Y+1 lines, border lines included, at two indices each.
            ushort[] indices = new ushort[(bound1 + bound2 + 2) * 2];
            // Pairs bottom vertex i with top vertex 2X+Y-i at the same X; with X=Y=2 this gives
            // (0,6),(1,5),(2,4).
            for (ushort i = 0; i <= bound1; i += 1)
            {
                indices[2 * i + 0] = i;
                indices[2 * i + 1] = (ushort)(centerPoint - i);
            }

            for (ushort i = 0; i <= bound2; i += 1)
            {
                ushort indi = (ushort)(triVerts - i);
                // Index 2X+2Y is one past the last vertex, so for i 0 it becomes 0 and forms the
                // bottom border; with X=Y=2 this loop gives (2,0),(3,7),(4,6).
                if (indi.Equals(triVerts))
                {
                    indi = 0;
                }
                indices[2 * (i + bound1 + 1) + 0] = (ushort)(bound1 + i);
                indices[2 * (i + bound1 + 1) + 1] = indi;
            }
            return indices;
        }

        #endregion
    }
}
