using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Contracts.Internal.Content;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.ActionPad.Controls.Data
{
	/// <summary>
	/// What the ActionPad page gets of a tab: its name, colors, background, work area and grid,
	/// and its controls. Items holds the JSON of each control and Ids their ids, in the same
	/// order.
	/// </summary>
	[DataContract]
	public class ApTabData : ApBaseData
	{
		public ApTabData()
		{
			TextColor = new ApColorGroup();
			PageBackground = new ApColorGroup();
			Background = new ApGradient();
			BackgroundMedia = new ApMedia(null);
			PageMedia = new ApMedia(null);
			Grid = new ApGrid();
			Items = new List<string>();
			Ids = new List<string>();
		}

		[DataMember]
		public string Text { get; set; }

		[DataMember]
		public ApColorGroup TextColor { get; set; }

		[DataMember]
		public ApColorGroup PageBackground { get; set; }

		[DataMember]
		public ApGradient Background { get; set; }

		/// <summary>
		/// The image behind the tab's controls.
		/// </summary>
		[DataMember]
		public ApMedia BackgroundMedia { get; set; }

		/// <summary>
		/// The icon shown with the tab's name.
		/// </summary>
		[DataMember]
		public ApMedia PageMedia { get; set; }

		public ApHorizontalAlignmentMode BackgroundImageHAlignMode { get; set; }

		public ApVerticalAlignmentMode BackgroundImageVAlignMode { get; set; }

		public ApTabAlignmentMode BackgroundImageStyleMode { get; set; }

		[DataMember]
		private string BackgroundImageHAlign
		{
			get { return Enum.GetName(typeof(ApHorizontalAlignmentMode), BackgroundImageHAlignMode); }
			set { BackgroundImageHAlignMode = (ApHorizontalAlignmentMode)Enum.Parse(typeof(ApHorizontalAlignmentMode), value, true); }
		}

		[DataMember]
		private string BackgroundImageVAlign
		{
			get { return Enum.GetName(typeof(ApVerticalAlignmentMode), BackgroundImageVAlignMode); }
			set { BackgroundImageVAlignMode = (ApVerticalAlignmentMode)Enum.Parse(typeof(ApVerticalAlignmentMode), value, true); }
		}

		[DataMember]
		private string BackgroundImageStyle
		{
			get { return Enum.GetName(typeof(ApTabAlignmentMode), BackgroundImageStyleMode); }
			set { BackgroundImageStyleMode = (ApTabAlignmentMode)Enum.Parse(typeof(ApTabAlignmentMode), value, true); }
		}

		/// <summary>
		/// The size of the tab's work area in pixels.
		/// </summary>
		[DataMember]
		public Size2D WorkAreaPosition { get; set; }

		[DataMember]
		public ApGrid Grid { get; set; }

		[DataMember]
		public List<string> Items { get; set; }

		[DataMember]
		public List<string> Ids { get; set; }

		public void SetBackground(ProPhotoGradient gradient)
		{
			if (Background == null)
			{
				Background = new ApGradient();
			}
			Background.Gradient = gradient;
		}

		public void SetBackgroundImage(IMediaLibraryImageItemInternal item)
		{
			BackgroundMedia = new ApMedia(item);
		}

		public void SetPageIconPath(IMediaLibraryImageItemInternal item)
		{
			PageMedia = new ApMedia(item);
		}
	}
}
