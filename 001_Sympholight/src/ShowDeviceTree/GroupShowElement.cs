using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Controls;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dali.Faders;
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;
using Sympholight.Commands.Layouts;
using Sympholight.Wave3D.LayoutLayers;
using Application = System.Windows.Application;

namespace Sympholight.ShowDeviceTree
{
	/// <summary>
	///   Elemento con las propiedades de un grupo
	/// </summary>
	public sealed class GroupShowElement : GenericLayerShowElement
	{
		private readonly Sympholight.Commands.ICommandManager commandManager;

		private object         effectFrameIcon;
		private readonly object noEditAreaIcon;
		private readonly object fullEditAreaIcon;
		private readonly object fullSizeAreaIcon;
		private object         groupTypeIcon;
		private string         groupTypeDescription;
		private Guid           groupId;

		private bool isWildcardGroup;

		/// <summary>
		///   Si es posible modificar el cuadro del efecto
		/// </summary>
		private bool isEffectFrameEditable;

		/// <summary>
		///   Si el cuadro del efecto se ajusta al cuadro mínimo
		/// </summary>
		private bool isEffectFrameAutoSize;

		/// <summary>
		///   Valores para marcar la unión de otros grupos
		/// </summary>
		private bool? canMerge;

		private string groupMemberCount;

		/// <summary>
		///   Gets the group.
		/// </summary>
		/// <value> The group. </value>
		public LayoutGroup Group { get; private set; }

		/// <summary>
		///   Gets or sets the group icon.
		/// </summary>
		/// <value> The path icon. </value>
		public object GroupTypeIcon
		{
			get => groupTypeIcon;
			private set
			{
				groupTypeIcon = value;
				// Bindings to the group's icon pick up the new picture.
				OnPropertyChanged( nameof( GroupTypeIcon ) );
			}
		}

		/// <summary>
		///   Descripción que identifica el tipo de dispositivos que contiene este grupo
		/// </summary>
		public string GroupTypeName
		{
			get => groupTypeDescription;
			private set
			{
				groupTypeDescription = value;
				// Also notifies the icon, so views showing the type description alongside the
				// icon refresh together.
				OnPropertyChanged( nameof( GroupTypeIcon ) );
			}
		}

		public bool? CanMerge
		{
			get => canMerge;
			set
			{
				bool? oldVal = canMerge;
				bool? newVal = value;
				// Treats null as distinct from false: only raises the event when value and
				// presence both differ from before.
				if ( oldVal.GetValueOrDefault() == newVal.GetValueOrDefault() && oldVal.HasValue == newVal.HasValue )
					return;
				canMerge = value;
				OnPropertyChanged( nameof( CanMerge ) );
			}
		}

		/// <summary>
		///   Name of the group.
		/// </summary>
		/// <value> The name. </value>
		public override string Name
		{
			get => Group.Name;
			set
			{
				// After Cleanup, Group is null and renames are ignored.
				if ( Group is null )
					return;

				// Renaming goes through a recorded command so it can be undone; the displayed name
				// changes only when the group raises NameChanged.
				var modifyLayoutGroupPropertyCommand = new ModifyLayoutGroupPropertyCommand( Group.Layout.ID, Group.ID,
					Group.Layout.Model, null, null, null, value, null, null, null, null );

				commandManager.RecordCommand( modifyLayoutGroupPropertyCommand );
			}
		}

		/// <summary>
		///   Gets a value indicating whether this instance is editable.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is editable; otherwise, <c>false</c>.
		/// </value>
		public override bool IsEditable => true;

		/// <summary>
		///   Se indica si se trata del grupo *
		/// </summary>
		public bool IsWildcardGroup
		{
			get => isWildcardGroup;
			private set
			{
				isWildcardGroup = value;
				OnPropertyChanged( nameof( IsWildcardGroup ) );
			}
		}

		/// <summary>
		///   Gets a value indicating whether this instance is effect frame editable.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is effect frame editable; otherwise, <c>false</c>.
		/// </value>
		public bool IsEffectFrameEditable
		{
			// Editing is offered only when editing is enabled and the frame is not auto-sized.
			get => isEffectFrameEditable && ( isEffectFrameAutoSize ? 0 : 1 ) == 1;
			set
			{
				if ( isEffectFrameEditable == value )
					return;

				isEffectFrameEditable = value;
				OnPropertyChanged( nameof( IsEffectFrameEditable ) );
				// Refreshes the frame icon, which depends on the editable state.
				IsEffectFrameAutoSizeChanged();
			}
		}

		/// <summary>
		///   Gets a value indicating whether this instance is effect frame auto size.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is effect frame auto size; otherwise, <c>false</c>.
		/// </value>
		public bool IsEffectFrameAutoSize
		{
			get => isEffectFrameAutoSize;
			private set
			{
				if ( isEffectFrameAutoSize == value )
					return;

				isEffectFrameAutoSize = value;
				OnPropertyChanged( nameof( IsEffectFrameAutoSize ) );
				// The auto-size flag also changes the computed IsEffectFrameEditable, so both are
				// notified.
				OnPropertyChanged( nameof( IsEffectFrameEditable ) );
				IsEffectFrameAutoSizeChanged();
			}
		}

		/// <summary>
		///   Gets the effect frame icon.
		/// </summary>
		/// <value> The effect frame icon. </value>
		public object EffectFrameIcon
		{
			get => effectFrameIcon;
			private set
			{
				if ( effectFrameIcon == value )
					return;

				effectFrameIcon = value;
				OnPropertyChanged( nameof( EffectFrameIcon ) );
			}
		}

		/// <summary>
		///   Cantidad de miembros en este grupo
		/// </summary>
		public string GroupMemberCount
		{
			get => groupMemberCount;
			private set
			{
				if ( groupMemberCount == value )
					return;

				groupMemberCount = value;
				OnPropertyChanged( nameof( GroupMemberCount ) );
			}
		}

		/// <summary>
		///   Id del grupo
		/// </summary>
		public Guid GroupId
		{
			get => groupId;
			set
			{
				groupId = value;
				OnPropertyChanged( nameof( GroupId ) );
			}
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="GroupShowElement" /> class.
		/// </summary>
		/// <param name="group"> The group. </param>
		/// <param name="isDeveloper"> Whether the developer mode is active. </param>
		/// <param name="deviceFunction"> The Function class. </param>
		/// <param name="isWildCardGroup"> Si es el de coleccionar </param>
		/// <param name="commandManager"> The command manager. </param>
		public GroupShowElement ( LayoutGroup group, ILayoutLayer layer, bool isDeveloper, IDeviceFunctionClass deviceFunction,
							bool isWildCardGroup, ICommandManager commandManager ) : base( group.Name, layer, true, isDeveloper )
		{
			this.commandManager = commandManager;
			Group = group;
			IsWildcardGroup = isWildCardGroup;

			GroupId = Group.ID;

			// Sets the backing fields directly so no change events fire before the icons are
			// loaded.
			isEffectFrameAutoSize = Group.IsEffectFrameAutoSize;
			isEffectFrameEditable = true;

			if ( deviceFunction == IntensityFaderFuncSpec.Class )
			{
				GroupTypeIcon =
				Application.Current.FindResource(
								"ShowDeviceTree/Icons/FixtureContainer/Device.DmxIntensity.16.png" );
				GroupTypeName = Properties.Resources.FixtureType_ToolTip_DmxIntensityChannels;
			}
			else if ( deviceFunction == RgbFaderFuncSpec.Class )
			{
				GroupTypeIcon =
				Application.Current.FindResource( "ShowDeviceTree/Icons/FixtureContainer/Device.DmxRgb.16.png" );
				GroupTypeName = Properties.Resources.FixtureType_ToolTip_DmxColorChannels;
			}
			else if ( deviceFunction == RgbwFaderFuncSpec.Class )
			{
				GroupTypeIcon =
				Application.Current.FindResource( "ShowDeviceTree/Icons/FixtureContainer/Device.DmxRgbw.16.png" );
				GroupTypeName = Properties.Resources.FixtureType_ToolTip_DmxColorXChannels;
			}
			else if ( deviceFunction == DaliBallastFuncSpec.Class )
			{
				GroupTypeIcon =
				Application.Current.FindResource(
								"ShowDeviceTree/Icons/FixtureContainer/Device.DaliFunction.16.png" );
				GroupTypeName = Properties.Resources.FixtureType_ToolTip_DaliBallast;
			}
			else if ( deviceFunction == DaliOsmInputFuncSpec.Class )
			{
				GroupTypeIcon =
				Application.Current.FindResource( "Shared/Icons/general/device_agt_desktop.16.png" );
				GroupTypeName = Properties.Resources.FixtureType_ToolTip_DaliInput;
			}
			else
			{
				GroupTypeIcon = Application.Current.FindResource( "ShowDeviceTree/Icons/FixtureContainer/Device.16.png" );
				GroupTypeName = Properties.Resources.FixtureType_ToolTip_UnknownType;
			}

			// iconos para el layer
			noEditAreaIcon = Application.Current.FindResource( "Runtime/Icons/effect_points.16.png" );
			fullEditAreaIcon = Application.Current.FindResource( "Runtime/Icons/effect_points_edit.16.png" );

			// The half-transparent auto-size icon is the same resource as the no-edit icon, so the
			// opacity change applies to that shared resource as well.
			var fullSizeAreaIconViewbox = ( Viewbox )Application.Current.FindResource( "Runtime/Icons/effect_points.16.png" );
			if ( fullSizeAreaIconViewbox != null )
				fullSizeAreaIconViewbox.Opacity = 0.5;

			fullSizeAreaIcon = fullSizeAreaIconViewbox;

			// Picks the initial frame icon now that all three icon variants exist.
			IsEffectFrameAutoSizeChanged();

			UpdateGroupMemberCount( Group.Items.Count );

			// Handlers are removed in Cleanup; without it the group would keep this element alive.
			group.NameChanged += OnGroupNameChanged;

			group.GroupItemsListChanged += OnGroupItemsListChanged;
			group.PropertyChanged += OnGroupPropertyChanged;

			OnPropertyChanged( nameof( Name ) );
		}

		private void OnGroupPropertyChanged ( object sender, PropertyChangedEventArgs e )
		{
			if ( e.PropertyName == nameof( LayoutGroup.IsEffectFrameAutoSize ) )
				IsEffectFrameAutoSize = Group.IsEffectFrameAutoSize;
		}

		private void IsEffectFrameAutoSizeChanged ()
		{
			// Auto-size wins over editability when choosing the icon.
			if ( isEffectFrameAutoSize )
				EffectFrameIcon = fullSizeAreaIcon;
			else
				EffectFrameIcon = IsEffectFrameEditable ? fullEditAreaIcon : noEditAreaIcon;
		}

		/// <summary>
		///   Called when [group items list changed].
		/// </summary>
		/// <param name="sender"> The sender. </param>
		/// <param name="e"> The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data. </param>
		private void OnGroupItemsListChanged ( object sender, NotifyCollectionChangedEventArgs e )
		{
			UpdateGroupMemberCount( Group.Items.Count );
		}

		/// <summary>
		///   Actualiza el texto con la cantidad de miembros del grupo.
		/// </summary>
		/// <param name="count"> cantidad de miembros </param>
		private void UpdateGroupMemberCount ( int count )
		{
			// Shown as text, e.g. 5 members gives "(5)".
			GroupMemberCount = "(" + count + ")";
		}

		/// <summary>
		///   Called when [group name changed].
		/// </summary>
		/// <param name="sender"> The sender. </param>
		/// <param name="e"> The <see cref="ValueChangedEventArgs{String}" /> instance containing the event data. </param>
		private void OnGroupNameChanged ( object sender, Torverex.Base.Utils.ValueChangedEventArgs< string > e )
		{
			OnPropertyChanged( nameof( Name ) );
			// A rename can change this group's place among its siblings.
			Parent.RefreshSort();
		}

		public override void Cleanup ()
		{
			if ( Group != null )
			{
				Group.GroupItemsListChanged -= OnGroupItemsListChanged;
				Group.NameChanged -= OnGroupNameChanged;
				Group.PropertyChanged -= OnGroupPropertyChanged;
			}

			GroupTypeIcon = null;

			// Cleared after unsubscribing so the Name setter becomes a no-op.
			Group = null;
			base.Cleanup();
		}
	}
}
