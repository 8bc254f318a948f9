/*
 * Shows a cube in the 3D scene that follows the position, size and rotation of a sequence item.
 * CreateEntity must run before SequenceItem is set, because it creates the updater and the entity
 * the setter uses. Assigning an item copies its values into the transform, subscribes to the
 * owner's property changes so later edits re-run UpdateTransform, and hands the item to the
 * updater. Visibility follows the scene tab and a settings flag, whose change event is subscribed
 * in the constructor.
 */
using System;
using A;
using Torverex.Content.Model;
using Torverex.Content.Model.Sequencer;
using Torverex.Scripting.Compatibility;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Interfaces.Wave3D.Tools;
using Sympholight.Wave3D.Tools;
using Sympholight.Wave3D.Updater;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics3D;

namespace Sympholight.Wave3D.Geometrie
{
	public class SequenceEffectCube : EffectCube
	{
		private SequenceEffectCubeUpdater updater;
		private bool disposed;
		private DesignTimeContentObject sequenceItem;

        public SequenceEffectCube(IWaveCanvasConfiguration configuration, SceneToolManager sceneToolManager, Torverex.Devices.Arrangement.Layout layout) : base(MF.IQ(85927), configuration, sceneToolManager, layout) {
			this.sequenceItem = null;
			this._configuration.Settings.IsSequenceEffectRectangleVisibleChanged += OnSequenceEffectRectangleVisibleChanged;
		}

        /// <summary>
        /// Both event handlers are removed only when disposing is true; the base is disposed
        /// whenever this object is not yet marked disposed.
        /// </summary>
        protected override void Dispose(Boolean disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					this.disposed = (OF.IQ(36889) != 0);
					if(null != this.sequenceItem)
					{
						this.sequenceItem.Owner.PropertyChanged -= this.OnSequenceItemPropertyChanged;
					}
					this._configuration.Settings.IsSequenceEffectRectangleVisibleChanged -= this.OnSequenceEffectRectangleVisibleChanged;
				}
				base.Dispose(OF.IQ(36893) != 0);
			}
		}

        public DesignTimeContentObject SequenceItem
		{
			get
			{
				return this.sequenceItem;
			}
            set
            {
                // Re-assigning an equal non-null item does nothing, and once the entity is
                // disposed no assignment takes effect.
                if ((value != null && value.Equals(this.sequenceItem)) || ToolEntity.IsDisposed) return;

                // The handler is detached from the old owner before the field changes; otherwise
                // edits to the old item would still move this cube.
                if (this.sequenceItem != null)
                {
                    this.sequenceItem.Owner.PropertyChanged -= this.OnSequenceItemPropertyChanged;
                }
                this.sequenceItem = value;

                // For null, only visibility is recomputed; the transform and the updater keep what
                // they had.
                if (this.sequenceItem == null)
                {
                    UpdateIsVisible();
                    return;
                }

                UpdateTransform();
                CalculateVectors();

                this.sequenceItem.Owner.PropertyChanged += OnSequenceItemPropertyChanged;
                UpdateIsVisible();

                // The updater exists only after CreateEntity, so this line needs CreateEntity to
                // have run.
                this.updater.SequenceItem = this.sequenceItem;
            }
        }

        public override Entity CreateEntity()
        {
            this.updater = new SequenceEffectCubeUpdater(this._layout, this._configuration, this.sequenceItem);
            _ = (this.ToolEntity = new Entity(MF.IQ(85863) + MyScene.GetID().ToString())
                .AddComponent(new Transform3D())
                .AddComponent(new BoxCollider3D())
                .AddComponent(Model.CreateCube(OF.iqd(36897)))
                .AddComponent(this.updater)
                .AddComponent(this));
            this.ToolEntity.IsVisible = (OF.IQ(36901) != 0);
            return this.ToolEntity;
        }

        protected override void UpdateIsVisible()
		{
			// Outside the Content tab, or with the setting off, visibility takes a fixed constant
			// value; otherwise the cube is visible exactly when an item is assigned.
			base.ToolEntity.IsVisible = (!this._configuration.Settings.SceneTab.Equals(SceneTab.Content) || !this._configuration.Settings.IsSequenceEffectRectangleVisible) ? (OF.IQ(36909) != 0) : (this.sequenceItem != null);
			if (this._configuration.Settings.SceneTab.Equals(SceneTab.Content))
			{
				ITool selectedTool = this._configuration?.Editors?.SceneToolManager?.SelectedTool;
				if (selectedTool != null)
				{
					// In the Content tab the selected tool is pointed at this entity when it is
					// visible, or at nothing when it is hidden.
					selectedTool.SelectEntity(new EntitySelectionEventArgs(base.ToolEntity.IsVisible ? base.ToolEntity : null, Vector3.One, OF.iqd(36917)));
				}
			}
		}

        /// <summary>
        /// Requires a non-null sequenceItem, which both callers ensure. A 2D item is placed with
        /// two constant extra coordinates, and its angle fills the Z rotation component; a 3D item
        /// supplies roll, tilt and pan as X, Y and Z rotation. An item of neither kind leaves the
        /// transform unchanged.
        /// </summary>
        protected override void UpdateTransform()
		{
			if (this.sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
			{
				Vector3 position = EffectCube.Vector2DToVector3(this.sequenceItem.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition), OF.iqd(36921), OF.iqd(36925));
				Vector2D propertyValue = this.sequenceItem.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertySize);
				Single angle = (Single)this.sequenceItem.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyAngle);
				base.Transform3D.LocalPosition = position;
				base.Transform3D.LocalScale = EffectCube.Vector2DToVector3(propertyValue, OF.iqd(36929), OF.iqd(36933));
				base.Transform3D.LocalRotation = new Vector3(OF.iqd(36937), OF.iqd(36941), angle);
				if (this._configuration.Settings.SceneTool.Equals(SceneTools.Move) || this._configuration.Settings.SceneTool.Equals(SceneTools.Rotate))
				{
					// With the Move or Rotate tool active, the selected tool follows the cube;
					// this branch uses the local position just computed, while the 3D branch below
					// uses Transform3D.Position.
					this._sceneToolManager.SelectedTool.Transform.Position = position;
					return;
				}
			}
			else if (this.sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
			{
				Vector3D propertyValue2 = this.sequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition);
				Vector3D propertyValue3 = this.sequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertySize);
				base.Transform3D.LocalPosition = EffectCube.Vector3DToVector3(propertyValue2, OF.iqd(36953));
				base.Transform3D.LocalScale = EffectCube.Vector3DToVector3(propertyValue3, OF.iqd(36957));
				base.Transform3D.LocalRotation = new Vector3((Single)this.sequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyRoll), (Single)this.sequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyTilt), (Single)this.sequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPan));
				if (this._configuration.Settings.SceneTool.Equals(SceneTools.Move) || this._configuration.Settings.SceneTool.Equals(SceneTools.Rotate))
				{
					this._sceneToolManager.SelectedTool.Transform.Position = base.Transform3D.Position;
				}
			}
		}

        private void OnSequenceItemPropertyChanged(Object sender, DesignTimePropertyEventArgs e)
		{
			String displayName = e.Property.Description.DisplayName;
			// Only the six listed property display names trigger a refresh, so edits to other
			// properties leave the cube in place.
			if (displayName == MF.IQ(81348) || displayName == MF.IQ(81365) || displayName == MF.IQ(81374) || displayName == MF.IQ(85902) || displayName == MF.IQ(85909) || displayName == MF.IQ(85918))
			{
				this.UpdateTransform();
				this.CalculateVectors();
			}
		}

        private void OnSequenceEffectRectangleVisibleChanged(Object sender, EventArgs e)
		{
			this.UpdateIsVisible();
		}
	}
}
