using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using A;

namespace Sympholight.Timeline.View
{
	/// <summary>
	/// The header of the timeline track item on the tree
	/// </summary>
	[TemplatePart(Type = typeof (FrameworkElement), Name = "PART_SoloButton")]
	[TemplatePart(Type = typeof (FrameworkElement), Name = "PART_WholeHeader")]
	[TemplatePart(Type = typeof (FrameworkElement), Name = "PART_HeaderContainer")]
	abstract class TimelineTrackHeader : TreeViewItem
	{
		/// <summary>
		/// The track is muted <see cref="DependencyProperty"/>
		/// </summary>
		public static readonly DependencyProperty IsMutedProperty = DependencyProperty.Register(
			"IsMuted", typeof(bool), typeof(TimelineTrackHeader),
			new FrameworkPropertyMetadata(false, HandleIsMutedChanged));

		/// <summary>
		/// The track is solo'd <see cref="DependencyProperty"/>
		/// </summary>
		public static readonly DependencyProperty IsSoloProperty = DependencyProperty.Register(
			"IsSolo", typeof(bool), typeof(TimelineTrackHeader),
			new FrameworkPropertyMetadata(false, HandleIsSoloChanged));

		/// <summary>
		/// Setting mute is possible<see cref="DependencyProperty"/>
		/// </summary>
		public static readonly DependencyProperty CanSetMutedProperty = DependencyProperty.Register("CanSetMute", typeof(bool),
			typeof(TimelineTrackHeader), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// <see cref="DependencyProperty"/>
		/// </summary>
		public static readonly DependencyProperty GroupTypeIconProperty = DependencyProperty.Register("GroupTypeIcon", typeof(object), typeof(TimelineTrackHeader), new FrameworkPropertyMetadata((PropertyChangedCallback) null));

		/// <summary>
		/// <see cref="DependencyProperty"/>
		/// </summary>
		public static readonly DependencyProperty GroupTypeNameProperty = DependencyProperty.Register("GroupTypeName", typeof(string), typeof(TimelineTrackHeader), new FrameworkPropertyMetadata(""));

		/// <summary>
		/// Setting solo is possible <see cref="DependencyProperty"/>
		/// </summary>
		public static readonly DependencyProperty CanSetSoloProperty = DependencyProperty.Register("CanSetSolo", typeof(bool),
			typeof(TimelineTrackHeader), new FrameworkPropertyMetadata(true));

		private static string WholeHeaderPart;
		private static string HeaderPart;
		private static string SoloButtonPart;
		private static string MuteButtonPart;

		/// <summary>
		/// <see cref="DependencyProperty"/> for scale
		/// </summary>
		public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(double), typeof(TimelineTrackHeader), new FrameworkPropertyMetadata(1.0));

		/// <summary>
		/// Identifies the <see cref="TimelineTrackHeader.IsModeChanged"/> routed event
		/// </summary>
		public static readonly RoutedEvent IsModeChangedEvent;

		/// <summary>
		/// Identifies the <see cref="TimelineTrackHeader.SettingsChanged"/> routed event
		/// </summary>
		public static readonly RoutedEvent SettingsChangedEvent;

		/// <summary>
		/// Identifies the <see cref="TimelineTrackHeader.ItemSelection"/> routed event
		/// </summary>
		public static readonly RoutedEvent ItemSelectionEvent;

		/// <summary>
		/// Identifies the <see cref="TimelineTrackHeader.FadeIn"/> routed event
		/// </summary>
		public static readonly RoutedEvent FadeInEvent;

		/// <summary>
		/// Identifies the <see cref="TimelineTrackHeader.FadeOut"/> routed event
		/// </summary>
		public static readonly RoutedEvent FadeOutEvent;

		private FrameworkElement wholeHead;

		private FrameworkElement head;
		/// <summary>
		/// A negative value marks the indent level as not yet computed; it is cached after the
		/// first call.
		/// </summary>
		private int indentlevel = Constants._MINUS_1;

		/// <summary>
		/// Constructor
		/// </summary>
		protected TimelineTrackHeader()
		{
		}

		static TimelineTrackHeader()
		{
			IsModeChangedEvent = EventManager.RegisterRoutedEvent("IsModeChanged", RoutingStrategy.Bubble, typeof(TimeTreeViewItemModeEventHandler), typeof(TimelineTrackHeader));
			SettingsChangedEvent = EventManager.RegisterRoutedEvent("SettingsChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineTrackHeader));
			ItemSelectionEvent = EventManager.RegisterRoutedEvent("ItemSelection", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineTrackHeader));
			FadeInEvent = EventManager.RegisterRoutedEvent("FadeIn", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineTrackHeader));
			FadeOutEvent = EventManager.RegisterRoutedEvent("FadeOut", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineTrackHeader));
		}

		/// <summary>
		/// Gets or sets whether the item can be set to be muted.
		/// </summary>
		public bool CanSetMute
		{
			get { return (bool) GetValue(CanSetMutedProperty); }
			set { SetValue(CanSetMutedProperty, value); }
		}

		/// <summary>
		/// Gets or sets the icon used to display tracks
		/// </summary>
		public object GroupTypeIcon
		{
			get { return GetValue(GroupTypeIconProperty); }
			set { SetValue(GroupTypeIconProperty, value); }
		}
		/// <summary>
		/// Gets or sets the name of the track
		/// </summary>
		public string GroupTypeName
		{
			get { return (string) GetValue(GroupTypeNameProperty); }
			set { SetValue(GroupTypeNameProperty, value); }
		}
		/// <summary>
		/// Gets or sets whether the item can be set to be solo.
		/// </summary>
		public bool CanSetSolo
		{
			get { return (bool) GetValue(CanSetSoloProperty); }
			set { SetValue(CanSetSoloProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether the track is muted
		/// </summary>
		public bool IsMuted
		{
			get { return (bool) GetValue(IsMutedProperty); }
			set { SetValue(IsMutedProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether the track is solo
		/// </summary>
		public bool IsSolo
		{
			get { return (bool) GetValue(IsSoloProperty); }
			set { SetValue(IsSoloProperty, value); }
		}

		/// <summary>
		/// Gets or sets the scale that's used to transform between ... and time units.
		/// </summary>
		public double Scale
		{
			get { return (double) GetValue(ScaleProperty); }
			set { SetValue(ScaleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the entire header.
		/// </summary>
		protected FrameworkElement WholeHead
		{
			get { return wholeHead; }
			private set { wholeHead = value; }
		}

		/// <summary>
		/// Gets or sets the header.
		/// </summary>
		protected FrameworkElement Head
		{
			get { return head; }
			private set { head = value; }
		}


		/// <summary>
		/// Fades the header in.
		/// </summary>
		public void FadeIn()
		{
			RaiseEvent(new RoutedEventArgs(FadeInEvent, this));
		}

		/// <summary>
		/// Fades the header out.
		/// </summary>
		public void FadeOut()
		{
			RaiseEvent(new RoutedEventArgs(FadeOutEvent, this));
		}

		/// <summary>
		/// Applies the template's visual stuff
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Both parts are looked up by the names kept in Constants.
			WholeHead = (FrameworkElement) GetTemplateChild(Constants.WholeHeaderPart);
			// The header part must exist in the template; a missing part makes the width
			// assignment throw.
			Head = (FrameworkElement) GetTemplateChild(Constants.HeaderPart);
			Head.Width = Constants.IndentationWidth;
			// Each template application adds another selection handler, so applying a template
			// again raises ItemSelection once more per selection.
			AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(OnSelection));
		}

		/// <summary>
		/// Handles the change of <see cref="IsMutedProperty"/>
		/// </summary>
		/// <param name="hasChanged"></param>
		protected virtual void HandleIsMuteChanged(bool hasChanged)
		{
		}

		/// <summary>
		/// Handles the change of <see cref="IsSoloProperty"/>
		/// </summary>
		/// <param name="hasChanged"></param>
		protected virtual void HandleIsSoloChanged(bool hasChanged)
		{
		}
		

		#region Event handling
		/// <summary>
		/// The value passed is the new muted state, not whether it changed.
		/// </summary>
		private static void HandleIsMutedChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			((TimelineTrackHeader) sender).HandleIsMuteChanged((bool) e.NewValue);
		}

		private static void HandleIsSoloChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			((TimelineTrackHeader) sender).HandleIsSoloChanged((bool) e.NewValue);
		}

		private void OnSelection(object sender, RoutedEventArgs e)
		{
			// The selected event bubbles from nested tree items too, so only selection of this
			// header itself is reported.
			if (!ReferenceEquals(e.OriginalSource, this))
			{
				return;
			}
			RaiseEvent(new RoutedEventArgs(ItemSelectionEvent, this));
		}
		#endregion

		/// <summary>
		/// Gets the amount of parents.
		/// </summary>
		/// <returns>the index</returns>
		protected int GetIndentLevel()
		{
			// The level is counted once and cached; moving the header to another parent later does
			// not update it.
			if (indentlevel < Constants._0)
			{
				indentlevel = Constants._0;
				DependencyObject parent = VisualTreeHelper.GetParent(this);
				// Counts the TreeViewItem ancestors up to the nearest TreeView; this header itself
				// is not counted. Before the header is in a visual tree, GetParent returns null,
				// so the result is zero and that zero is cached.
				while (parent != null && !(parent is TreeView))
				{
					if (parent is TreeViewItem)
					{
						indentlevel = indentlevel + Constants._1;
					}
					parent = VisualTreeHelper.GetParent(parent);
				}
			}
			return indentlevel;
		}
	}
}
