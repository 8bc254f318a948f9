/*
 * Builds and updates the timeline's view models from the layout editor's tree of tracks and items.
 * ConvertLayoutToTimeline and RebuildTimelineTracks turn each top-level track into a
 * TimelineLayer. ConvertItem then turns each item into a TimelineEffectItem and recurses through
 * AddLayers, which treats every child track but the last as a layered-effect layer and the last as
 * the media layer. Anchors, fade regions and animation keyframe layers are attached to each effect
 * item along the way. ApplyPropertyValue pushes later property edits back into the existing view
 * models. The recorder and focus delegate are static, so every instance and every static helper
 * shares the values from the latest full construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Sympholight.Common.Converters;

namespace Sympholight.Editor
{
	using Timeline.Control;
	using Timeline.View;
	using Timeline.Control.Model;
	using Torverex.Content.Model;
	using Torverex.Content.Model.Animation;
	using Torverex.Content.Model.Attributes;
	using Torverex.OldRenderEngine.Rendering.Faders;
	using Torverex.Devices.Arrangement;
	using Common.Converters;
	using log4net;
	using Timeline.Control.TimelineVM;
	using Properties;

	/// <summary>
	/// Class to connect the timeline an the layout editor
	/// </summary>
	sealed partial class TimelineAdapter
	{
		/// <summary>
		/// Static and shared by all instances; set only by the constructor that takes a recorder.
		/// The two-argument-less constructor leaves the value from any earlier instance in place,
		/// and ConverAnimationContentAll passes it to every vector keyframe view model.
		/// </summary>
		private static CommandRecorder _Recorder;
		/// <summary>
		/// Shared the same way as _Recorder and handed to vector keyframe view models along with
		/// it.
		/// </summary>
		private static Sympholight.Commands.CommandManager.FocusDelegate GotFocus;
		/// <summary>
		/// Root layout item whose child tracks become the timeline's top-level tracks, and which
		/// ConvertItem(ItemVM) converts as a single item.
		/// </summary>
		private readonly TimelineLayoutItem _Content;
		private readonly TimeLine _TimelineView;
		private readonly DragDropAdapter DragDropAdapter;

		readonly ILog Log;

		#region "Construction"
		/// <summary>
		/// Initializes a new instance of the <see cref="TimelineAdapter"/> class.
		/// </summary>
		/// <param name="aMainWindow">The main window.</param>
		/// <param name="aContent">The content.</param>
		/// <param name="aRecorder">The recorder.</param>
		/// <param name="aDragDropAdapter">The drag drop adapter.</param>
		/// <param name="aGotFocus">The got focus.</param>
		public TimelineAdapter(MainWindow aMainWindow, TimelineLayoutItem aContent, CommandRecorder aRecorder, DragDropAdapter aDragDropAdapter, Sympholight.Commands.CommandManager.FocusDelegate aGotFocus)
		{
			_TimelineView = aMainWindow.TimelineView;
			_Content = aContent;
			// Overwrites the static recorder, so this affects keyframe view models built later by
			// any instance.
			_Recorder = aRecorder;
			DragDropAdapter = aDragDropAdapter;
			GotFocus = aGotFocus;
			Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TimelineAdapter"/> class.
		/// </summary>
		/// <param name="aMainWindow">The main window.</param>
		/// <param name="aContent">The content.</param>
		/// <param name="aDragDropAdapter">The drag drop adapter.</param>
		public TimelineAdapter(MainWindow aMainWindow, TimelineLayoutItem aContent, DragDropAdapter aDragDropAdapter)
		{
			_TimelineView = aMainWindow.TimelineView;
			DragDropAdapter = aDragDropAdapter;
			_Content = aContent;
			Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		}
		#endregion

		#region "Methods"

		/// <summary>
		/// One converter is shared by all instances; it is used only for angle-typed properties so
		/// that their keyframe values show in degrees.
		/// </summary>
		private static readonly IValueConverter RadiantToDegree = new RadiantToDegreeConverter();

		public bool ConvertLayoutToTimeline(LayoutEditor aEditor, MainWindow aWindow)
		{
			var retVal = true;
			// View settings are copied from the window before any tracks are added, so new effect
			// items pick up the current TimeUnitsPerPixel.
			_TimelineView.DataContext = aWindow;
			_TimelineView.TimeUnitsPerPixel = aWindow.Scale;
			_TimelineView.Offset = aWindow.Offset;

			// track closed layout afterwards
			if (aWindow.SelectedLayout != null &&
				aEditor.Layouts.Contains(aWindow.SelectedLayout))
			{
				aEditor.CurrentLayout = aWindow.SelectedLayout;
			}

			try
			{
				// Iterates a copy because tracks whose group is no longer known to the editor are
				// removed from _Content inside the loop.
				foreach (TimelineLayoutTrack track in _Content.Children.ToArray())
				{
					// Track.Group is dereferenced here, so a track without a group throws and ends
					// the loop through the catch below.
					if (aEditor.FindLayoutGroup(track.Group.ID) != null)
					{
						// process only active arrangements
						var layer = ConvertLayer(track);
						AddChildLayers(layer, track.Children);
						_TimelineView.AddTrackForLayer(layer);
					}
					else
					{
						_Content.RemoveChild(track);
					}
				}
			}
			catch (Exception)
			{
				// Any exception stops the conversion and reports false; tracks already added to
				// the view stay there.
				retVal = false;
			}

			return retVal;
		}

		public void RebuildTimelineTracks(bool aShowActiveLayouts, Layout selectedLayout)
		{
			// Clears the view first, so repeated rebuilds do not duplicate tracks.
			_TimelineView.Clear();

			foreach (var item in _Content.Children)
			{
				if (item is TimelineLayoutTrack track)
				{
					// process only active arrangements
					if (!aShowActiveLayouts || track.Group.Layout == selectedLayout)
					{
						var layer = ConvertLayer(track);
						AddChildLayers(layer, track.Children);
						_TimelineView.AddTrackForLayer(layer);
					}
				}
			}
			// The tree is rebuilt once, after all layers are added, rather than once per track.
			_TimelineView.RebuildTree(false);
		}

		/// <summary>
		/// Applies a changed property value to the timeline.
		/// </summary>
		/// <returns></returns>
		public bool ApplyPropertyValue(TimelineLayoutItem item, DesignTimeProperty changedProperty, TimelineMediator aMediator)
		{
			var effectItem = item.ItemViewModel.EffectItem;

			// Reference-type properties are handled first, and every path in this block returns
			// true. The refresh, reposition and fade steps further down therefore run only for
			// value-type properties.
			if (changedProperty.Description.Type is ObjectRefPropertyType ||
				changedProperty.Description.Type is ObjectRefCollectionPropertyType)
			{
				// A changed background of a layered effect is mirrored into the item's media
				// track, which is its last child.
				if (changedProperty.OwnerObject.Type.ContentClass.IsKindOf(LayeredEffect.Class) &&
					(changedProperty.Description.Identifier == LayeredEffect.PropertyNameBackground))
				{
					ConvertBackgroundContent(changedProperty, item);
					return true;
				}

				if (changedProperty.Description == SequenceItem.PropertyFadeInConfiguration)
				{
					item.FadeInConfig = ((DesignTimeProperty<DesignTimeContentObject>)changedProperty).Value;
					return true;
				}

				if (changedProperty.Description == SequenceItem.PropertyFadeOutConfiguration)
				{
					item.FadeOutConfig = ((DesignTimeProperty<DesignTimeContentObject>)changedProperty).Value;
					return true;
				}

				// Changes to the animations collection need no timeline update here, so it is
				// reported as handled.
				if (changedProperty.Description == PropertyAnimator.PropertyAnimations)
				{
					return true;
				}


				// For any other reference change, meta animations are rebuilt from the owner
				// object. Non-null content replaces the item's content through the mediator. Null
				// content removes the item's child tracks, or clears the drag item if there are
				// none.
				var content = TimelineMediator.BuildUpMetaAnimations(changedProperty.OwnerObject);
				if (content != null)
				{
					aMediator.ChangeContent(item, content);
					_TimelineView.RebuildTree(false);
					return true;
				}
				else
				{
					if (item.Children.Count > 0)
					{
						foreach (var layoutTrack in item.Children.ToArray())
						{
							item.RemoveChild(layoutTrack);
						}
						return true;
					}
					else
					{
						DragDropAdapter.SetDragItem(null);
						return true;
					}
				}
			}
			// Clamps the offset to the source length, comparing the offset divided by 1000 with
			// SourceLength. For example, SourceLength 5000 and an offset of 6,000,000 give 6000 >
			// 5000, so the offset is set to 5,000,000. A SourceLength of 0 disables the clamp.
			if (changedProperty.Description == SequenceItem.PropertyOffset && item.SourceLength > 0 &&
				((long)changedProperty.Value / 1000) > item.SourceLength)
			{
				changedProperty.SetValue(item.SourceLength * 1000);
			}

			// from here no ref-type properties!
			item.Refresh();
			// Notifies and repositions before rebuilding the fades, so the fade regions are
			// attached to an effect item that already has its new start and length.
			TimelineItemNotifier.NotifyPropertyChanged(effectItem);
			RePositionItem(item, effectItem);
			ConvertFades(item, effectItem);

			// True only for length and offset changes; other value-type changes are applied but
			// return false.
			if (changedProperty.Description == SequenceItem.PropertyLength ||
				changedProperty.Description == SequenceItem.PropertyOffset)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Converts the item.
		/// </summary>
		/// <param name="aItemVm">The item view model.</param>
		/// <returns></returns>
		public bool ConvertItem(ItemVM aItemVm)
		{
			// Converts _Content itself, not the layout item behind aItemVm; only the effect item
			// is taken from the view model.
			_Content.Refresh();
			var effectItem = aItemVm.EffectItem;

			// recreate TimelineEffectItem
			TimelineItemNotifier.NotifyPropertyChanged(effectItem);
			AnchorAnchoredItems(_Content, effectItem);
			DragDropAdapter.RegisterItem(aItemVm);
			ConvertLayoutItemAnimation(_Content, effectItem);
			// Writes the layout item's fade configurations into the content before the fade
			// regions are built from them.
			ApplyFadeConfigurations(_Content, aItemVm.Content);
			ConvertFades(_Content, effectItem);

			// show item
			return AddLayers(_Content, effectItem, _Content.Children);
		}

		/// <summary>
		/// Updates the animation track of the given animation view model
		/// </summary>
		/// <param name="aAnimationVm">A animation view model.</param>
		internal static void UpdateAnimationTracks(AnimationVM aAnimationVm)
		{
			// Does nothing for an animation that has no layer yet. Otherwise the keyframes are
			// cleared and rebuilt from the track, so repeated calls do not duplicate them.
			if (aAnimationVm.Layer != null)
			{
				aAnimationVm.Layer.Items.Clear();
				ConvertAnimationContent((AnimationLayer)aAnimationVm.Layer, aAnimationVm.AnimationTrack);
			}
		}

		/// <summary>
		/// Creates the TimelineEffectItem for the given TimelineLayoutItem
		/// </summary>
		/// <param name="aItem">A item.</param>
		/// <param name="aLayer">A layer.</param>
		/// <returns></returns>
		internal TimelineEffectItem ConvertLayoutToTimelinegen(TimelineLayoutItem aItem, TimelineLayer aLayer)
		{
			// convert LayoutItem
			aItem.Refresh();
			// A new ItemVM replaces any earlier one on each call, so fade view models and drag
			// registration below refer to the new instance.
			aItem.ItemViewModel = new ItemVM(aItem);

			var effectItem = new TimelineEffectItem(aItem.ItemViewModel, aItem.Start, aItem.Length, aItem.Offset, aItem.SourceLength)
			{
				TimeUnitsPerPixel = _TimelineView.TimeUnitsPerPixel,
				ParentLayer = aLayer
			};
			// Items directly inside a layout track take that track's height; all others use the
			// configured default height.
			effectItem.Height = aItem.Parent is TimelineLayoutTrack parentTrack
				? parentTrack.TrackHeight
				: Settings.Default.Timeline_DefaultTrackHeight;

			TimelineItemNotifier.NotifyPropertyChanged(effectItem);
			AnchorAnchoredItems(aItem, effectItem);
			ConvertFades(aItem, effectItem);
			// Registration happens after fades are converted, so the registered view model already
			// carries its FadeInVM and FadeOutVM.
			DragDropAdapter.RegisterItem(aItem.ItemViewModel);

			// convert animation content
			ConvertLayoutItemAnimation(aItem, effectItem);
			return effectItem;
		}

		#endregion


		#region "VectorAnimation related Methods"
		/// <summary>
		/// The target property's type chooses the typed keyframe conversion; nothing is converted
		/// when the track has no target. Angles pass the shared radian-to-degree converter. The two
		/// vector types go to the non-generic overload with the int argument 0 or 1.
		/// </summary>
		internal static void ConvertAnimationContent(AnimationLayer aLayer, TimelineLayoutAnimationTrack aAnimationTrack)
		{
			if (aAnimationTrack.Target != null)
			{
				DesignTimeProperty targetProperty = aAnimationTrack.Target.FindPropertyByIdentifier(aAnimationTrack.PropertyID);
				ContentObjectPropertyType propType = targetProperty.Description.Type;
				// The range attribute may be null when the property declares none, and it is
				// passed on as is.
				ContentObjectPropertyValueRangeAttribute attrib = targetProperty.Description.GetAttribute(ContentObjectPropertyValueRangeAttribute.AttributeID) as ContentObjectPropertyValueRangeAttribute;
				DesignTimeContentObject animation = aAnimationTrack.AnimationSpec;

				if (propType == DoubleProperty.Type) ConverAnimationContentAll<double>(aLayer, aAnimationTrack, animation, attrib, 0, null);
				if (propType == AngleProperty.Type) ConverAnimationContentAll<double>(aLayer, aAnimationTrack, animation, attrib, 0, RadiantToDegree);
				if (propType == FloatProperty.Type) ConverAnimationContentAll<float>(aLayer, aAnimationTrack, animation, attrib, 0, null);
				if (propType == LongProperty.Type) ConverAnimationContentAll<long>(aLayer, aAnimationTrack, animation, attrib, 0, null);
				if (propType == IntProperty.Type) ConverAnimationContentAll<int>(aLayer, aAnimationTrack, animation, attrib, 0, null);
				if (propType == BoolProperty.Type) ConverAnimationContentAll<bool>(aLayer, aAnimationTrack, animation, attrib, false, null);
				if (propType == Vector2DProperty.Type) ConverAnimationContentAll(aLayer, aAnimationTrack, animation, attrib, 0);
				if (propType == Vector3DProperty.Type) ConverAnimationContentAll(aLayer, aAnimationTrack, animation, attrib, 1);
			}
		}
		#endregion

		#region "Private Methods"

		/// <summary>
		/// Relies on the last child being the media track, as AddLayers also assumes; Last() throws
		/// InvalidOperationException if the item has no children.
		/// </summary>
		private static void ConvertBackgroundContent(DesignTimeProperty aChangedProperty, TimelineLayoutItem aItem)
		{

			var mediaItem = aItem.Children.Last();

			// content changed to a non-null value
			if (aChangedProperty.Value != null)
			{
				var content = aChangedProperty.Value as DesignTimeContentObject;

				// media object already exists
				if (mediaItem.Children.Count > 0)
				{
					// Only the first child of the media track receives new content; any further
					// children are left unchanged.
					mediaItem.Children[0].Content = content;
				}
				// create a new item for media-content
				else
				{
					// New media items span the whole parent, from 0 for aItem.Length, and are
					// anchored on both sides so they follow the parent's edges.
					TimelineLayoutItem newMediaItem = aItem.Editor.LayoutMap.CreateItem(content, 0, aItem.Length);
					mediaItem.AddChild(newMediaItem);
					newMediaItem.IsAnchoredLeft = true;
					newMediaItem.IsAnchoredRight = true;
				}
			}
			// content changed to a null value
			else
			{
				// Remove old timelineLayouIitem
				if (mediaItem.Children.Count > 0)
				{
					// A null background removes only the first media child.
					mediaItem.RemoveChild(mediaItem.Children[0]);
				}
			}

		}

		/// <summary>
		/// Converts the layer.
		/// </summary>
		/// <param name="aTrack">A track.</param>
		/// <returns></returns>
		private static TimelineLayer ConvertLayer(TimelineLayoutTrack aTrack)
		{
			// Returns null for a track without a group; AddChildLayers then skips its children.
			TimelineLayer layerVm = null;
			var layerGrp = aTrack.Group;

			if (layerGrp != null)
			{
				// Reuses an existing TrackVM so that the track's view model survives rebuilds.
				if (aTrack.TrackVm == null)
				{
					aTrack.TrackVm = new TrackVM(aTrack, false);
				}

				// enitities avaiable only for grouped layers
				layerVm = new TimelineLayer(aTrack.TrackVm, aTrack.TrackHeight);
				layerVm.SetMuted(aTrack.IsMuted);
				layerVm.SetSolo(aTrack.IsSolo);
				layerVm.IsExpanded = aTrack.IsExpanded;
				layerVm.CaptionHeader = layerGrp.Layout.Name;
				layerVm.Caption = layerGrp.Name;
				// The icon and tooltip are chosen by the group's fader function class, and any
				// class other than the three listed falls back to the "Unknown" resource.
				if (layerGrp.FunctionClass == IntensityFaderFuncSpec.Class)
				{
					layerVm.GroupTypeIcon = Application.Current.FindResource("IntensityColor");
					layerVm.GroupTypeName = Resources.FixtureType_ToolTip_DmxIntensityChannels;
				}
				else if (layerGrp.FunctionClass == RgbFaderFuncSpec.Class)
				{
					layerVm.GroupTypeIcon = Application.Current.FindResource("RgbColor");
					layerVm.GroupTypeName = Resources.FixtureType_ToolTip_DmxColorChannels;
				}
				else if (layerGrp.FunctionClass == RgbwFaderFuncSpec.Class)
				{
					layerVm.GroupTypeIcon = Application.Current.FindResource("RgbwColor");
					layerVm.GroupTypeName = Resources.FixtureType_ToolTip_DmxColorXChannels;
				}
				else // even unknown types..
				{
					layerVm.GroupTypeIcon = Application.Current.FindResource("Unknown");
					layerVm.GroupTypeName = Resources.FixtureType_ToolTip_UnknownType;
				}
			}

			return layerVm;
		}

		/// <summary>
		/// Adds the child layers.
		/// </summary>
		/// <param name="aLayer">A layer.</param>
		/// <param name="aItems">A items.</param>
		private void AddChildLayers(TimelineLayer aLayer, IReadOnlyList<TimelineLayoutObject> aItems)
		{
			// Only layout items become effect items; other child objects are skipped, and a null
			// layer adds nothing.
			if (aLayer != null &&
				aItems.Count > 0)
			{
				// add all children to Main layer
				foreach (var item in aItems)
				{
					if (item is TimelineLayoutItem child)
					{
						ConvertItem(child, aLayer);
					}
				}
			}
		}

		/// <summary>
		/// Converts the item.
		/// </summary>
		/// <param name="aItem">A item.</param>
		/// <param name="aLayer">A layer.</param>
		private TimelineEffectItem ConvertItem(TimelineLayoutItem aItem, TimelineLayer aLayer)
		{
			// The effect item is built before its child layers, because AddLayers attaches them to
			// it.
			var item = ConvertLayoutToTimelinegen(aItem, aLayer);
			var retVal = AddLayers(aItem, item, aItem.Children);

			// all went well, add item to controller
			if (retVal)
			{
				// The item is added to the layer only if all its nested layers converted;
				// otherwise null is returned, but layers created before the failure stay on the
				// effect item.
				aLayer.AddItem(item);
				return item;
			}

			return null;
		}

		private static void AnchorAnchoredItems(TimelineLayoutItem aItem, TimelineEffectItem aEffectItem)
		{
			// first make anchored from left, e.g. media track
			if (aItem.IsAnchoredLeft)
			{
				// The left anchor is set before the right one.
				aEffectItem.AnchorLeft();
			}
			// second make do others
			if (aItem.IsAnchoredRight)
			{
				// Right anchoring needs an item layer; the effect item is then bound to that
				// layer's parent effect item. Items on other layer types are not anchored on the
				// right.
				ItemLayer itemLayer = aEffectItem.ParentLayer as ItemLayer;
				if (itemLayer != null)
				{
					aEffectItem.AnchorRight(itemLayer.ParentItem as TimelineEffectItem);
				}
			}
		}

		/// <summary>
		/// Creates the fade regions for the given TimelineLayoutItem
		/// </summary>
		/// <param name="aItem">A item.</param>
		/// <param name="aEffectItem">A effect item.</param>
		private static void ConvertFades(TimelineLayoutItem aItem, TimelineEffectItem aEffectItem)
		{
			if (aItem.FadeInConfig != null)
			{
				var fadeInVm = new FadeVM(aItem.ItemViewModel, aItem.FadeInConfig);
				// The fade length is divided by 1000 to get timeline units, the same scale as the
				// offset check in ApplyPropertyValue. Disabled fades still get a region, which is
				// collapsed so it can be shown again later.
				var fadeInRegion = new FadeInRegion(fadeInVm.Length / 1000, fadeInVm)
				{
					Visibility = fadeInVm.IsEnabled ? Visibility.Visible : Visibility.Collapsed
				};
				aEffectItem.SetFadeIn(fadeInRegion);
				// The fade view model is stored on the item view model so that later code can
				// reach it from the item.
				aItem.ItemViewModel.FadeInVM = fadeInVm;
			}

			if (aItem.FadeOutConfig != null)
			{
				var fadeOutVm = new FadeVM(aItem.ItemViewModel, aItem.FadeOutConfig);
				var fadeOutRegion = new FadeOutRegion(fadeOutVm.Length / 1000, fadeOutVm)
				{
					Visibility = fadeOutVm.IsEnabled ? Visibility.Visible : Visibility.Collapsed
				};
				aEffectItem.SetFadeOut(fadeOutRegion);
				aItem.ItemViewModel.FadeOutVM = fadeOutVm;
			}
		}

		/// <summary>
		/// Applies start and length of the layout item to the effect item.
		/// </summary>
		/// <param name="aItem">A item.</param>
		/// <param name="aEffectItem">A effect item.</param>
		private static void RePositionItem(TimelineLayoutItem aItem, TimelineEffectItem aEffectItem)
		{
			// Copies only start and length; offset and source length keep the values given when
			// the effect item was created.
			aEffectItem.Start = aItem.Start;
			aEffectItem.Length = aItem.Length;
		}

		/// <summary>
		/// Writes the fade configurations of the layout item to the content.
		/// </summary>
		/// <param name="aItem">A item.</param>
		/// <param name="aContent">A content.</param>
		private static void ApplyFadeConfigurations(TimelineLayoutItem aItem, DesignTimeContentObject aContent)
		{
			// Only sequence items take fade configurations; a null config is written as null.
			if (aContent.Type.ContentClass.IsKindOf(SequenceItem.Class))
			{
				aContent.SetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(SequenceItem.PropertyFadeInConfiguration, aItem.FadeInConfig);
				aContent.SetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(SequenceItem.PropertyFadeOutConfiguration, aItem.FadeOutConfig);
			}
		}

		/// <summary>
		/// Converts the layout item animation.
		/// </summary>
		/// <param name="aItem">A item.</param>
		/// <param name="aEffectItem">A effect item.</param>
		private void ConvertLayoutItemAnimation(TimelineLayoutItem aItem, TimelineEffectItem aEffectItem)
		{
			foreach (TimelineLayoutAnimationTrack track in aItem.AnimationTracks)
			{
				// Tracks with an unsupported animation type give null and get no keyframes. The
				// animation track has already been added to the effect item by then.
				var layer = ConvertLayer(track, aEffectItem);
				if (layer != null)
				{
					ConvertAnimationContent(layer, track);
				}
			}
		}

		/// <summary>
		/// Adds the layers.
		/// </summary>
		/// <param name="aItem">A item.</param>
		/// <param name="aEffectItem">A effect item.</param>
		/// <param name="aItems">A items.</param>
		/// <returns></returns>
		private bool AddLayers(TimelineLayoutItem aItem, TimelineEffectItem aEffectItem, IReadOnlyList<TimelineLayoutObject> aItems)
		{
			// Child tracks are split by position. For three children, indices 0 and 1 become
			// layered-effect layers and index 2 becomes the media layer.
			var count = aItems.Count;

			if (count > 0)
			{
				// rebuild timelinelayout
				// add layers
				for (var i = 0; i < count - 1; ++i)
				{
					// this is always a track!
					var track = (TimelineLayoutTrack)aItems[i];
					var itemLayer = ConvertLayer(track, aEffectItem);
					if (itemLayer == null)
					{
						// Stops at the first track without layered-effect content; earlier layers
						// remain on the effect item.
						return false;
					}
					AddChildLayers(itemLayer, track.Children);
				}

				// add last layer to media track type animation
				var lastTrack = (TimelineLayoutTrack)aItems[count - 1];
				var layer = ConvertMediaLayer(lastTrack, aEffectItem);
				foreach (var child in lastTrack.Children)
				{
					if (child is TimelineLayoutItem childItem)
					{
						// add Items
						TimelineEffectItem childEffectItem = ConvertItem(childItem, layer);
						// Media children are fixed on both sides; ConvertItem returns null when a
						// child fails, which is skipped.
						childEffectItem?.FixBothAnchors(childEffectItem);
					}
				}
			}
			else
			{
				// remove all lsyers
				aEffectItem.RemoveLayers();
				aEffectItem.UpdateLayers();
				ConvertLayoutItemAnimation(aItem, aEffectItem);
			}
			return true;
		}

		/// <summary>
		/// Converts the layer.
		/// </summary>
		/// <param name="aTrack">A track.</param>
		/// <param name="aItem">A item.</param>
		/// <returns></returns>
		private AnimationLayer ConvertLayer(TimelineLayoutAnimationTrack aTrack, TimelineEffectItem aItem)
		{
			// create new animation track
			var caption = aTrack.Caption;
			DesignTimeContentObject animationSpec = aTrack.AnimationSpec;
			// The animation track is added to the effect item before the type checks below, so it
			// is in place even when this method returns null.
			var retVal = aItem.AddAnimationTrack(caption, new AnimationVM(aTrack));
			retVal.SetMuted(aTrack.IsMuted);

			// Without an animation spec, the layer keeps its default height and chart type and is
			// still returned.
			if (animationSpec != null)
			{
				retVal.TrackHeight = aTrack.TrackHeight;
				// Step animations are checked before linear ones. Any other kind is logged and
				// gives null, so the caller adds no keyframes.
				if (animationSpec.Type.ContentClass.IsKindOf(KeyFrameAnimationDescription.StepAnimation))
				{
					retVal.ChartType = ChartTypes.Steps;
				}
				else if (animationSpec.Type.ContentClass.IsKindOf(KeyFrameAnimationDescription.LinearAnimation))
				{
					retVal.ChartType = ChartTypes.Linear;
				}
				else
				{
					Log.Error("This type of animation is not supported.");
					return null;
				}
			}
			return retVal;
		}

		private ItemLayer ConvertLayer(TimelineLayoutTrack aTrack, TimelineEffectItem aLayer)
		{
			// Only tracks with layered-effect content become item layers; the false argument
			// differs from ConvertMediaLayer, which passes true.
			if (aTrack.Content != null &&
				aTrack.Content.Type.ContentClass.IsKindOf(LayeredEffect.Class))
			{
				var retVal = aLayer.AddNewLayer(new TrackVM(aTrack, false), false);
				retVal.SetMuted(aTrack.IsMuted);
				retVal.IsExpanded = aTrack.IsExpanded;
				retVal.TrackHeight = aTrack.TrackHeight;
				return retVal;
			}

			Log.Warn("No content on track.");
			return null;
		}

		private static ItemLayer ConvertMediaLayer(TimelineLayoutTrack aTrack, TimelineEffectItem aItem)
		{
			// Added without any content check, unlike the other ConvertLayer overload.
			var retVal = aItem.AddNewLayer(new TrackVM(aTrack, false), true);
			retVal.SetMuted(aTrack.IsMuted);
			retVal.IsExpanded = aTrack.IsExpanded;
			retVal.TrackHeight = aTrack.TrackHeight;
			return retVal;
		}

		private static void ConverAnimationContentAll(AnimationLayer aLayer, TimelineLayoutAnimationTrack aAnimationTrack, DesignTimeContentObject aAnimation, ContentObjectPropertyValueRangeAttribute aAttrib, int aDefault)
		{
			// Keyframes are read as pairs of a long key and a double value; the cast throws if the
			// property holds another collection type.
			CollectionDesignTimePropertyBase<KeyValuePair<long, double>> keyFrames = (CollectionDesignTimePropertyBase<KeyValuePair<long, double>>)aAnimation.FindPropertyByIdentifier(KeyFrameAnimationDescription.PropertyNameKeyFrames);
			var selectedElement = aAnimation.GetPropertyValue(VectorAnimation.PropertyComponent);
			var elements = keyFrames.Value.Elements;
			// One keyframe view model is created per element in order, and its index doubles as
			// the keyframe's index in the layer.
			for (var i = 0; i < elements.Count; ++i)
			{
				var keyFrameVm = new VectorKeyFrameVM(keyFrames, i, aAnimationTrack, aAttrib, _Recorder, GotFocus, selectedElement, aDefault);
				aLayer.AddKeyFrame(i, keyFrameVm.Position / 1000, keyFrameVm.ToDouble(), keyFrameVm);
			}
		}

		#endregion
	}
}
