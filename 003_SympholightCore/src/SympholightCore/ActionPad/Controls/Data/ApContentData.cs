/*
 * Serializable description of a page's content: its tab pages, the shown tab, the page number and
 * a background given as a gradient plus optional media with layout modes. The three enum-typed
 * layout properties aren't data members themselves; private string properties carry their names
 * through serialization and parse them back. SetBackground and SetBackgroundImage fill the
 * background from a ProPhotoGradient or a media-library image item.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torverex.Scripting.Compatibility;
using Torverex.Content.MediaLibrary;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.Data
{
	[DataContract]
	[KnownType(typeof(ApTabData))]
	public class ApContentData : ApBaseRequest 
	{
		private Guid _itemUpdated;
		private List<ApTabData> _items;
		private bool _showTab;
		private int _pageNumber;
		private ApGradient _background;
		private ApMedia _backgroundImage;
		private ApArrangementMode _backgroundImageStyle;
		private ApHorizontalAlignmentMode _backgroundImageHAlign;
		private ApVerticalAlignmentMode _backgroundImageVAlign;
		/// <summary>
		/// Defaults: empty tab list, black gradient background, page 1, tab shown, no updated item
		/// (Guid.Empty); BackgroundMedia stays null until set.
		/// </summary>
		public ApContentData()
		{
			Items = new List<ApTabData>();
			Background = new ApGradient();
			PageNumber = 1;
			ShowTab = true;
			ItemUpdated = Guid.Empty;
		}

		[DataMember]
		public Guid ItemUpdated
		{
			get { return _itemUpdated; }
			set { _itemUpdated = value; }
		}

		/// <summary>
		/// Serialized under the name tabpages rather than Items.
		/// </summary>
		[DataMember(Name = "tabpages")]
		public List<ApTabData> Items
		{
			get { return _items; }
			set { _items = value; }
		}

		/// <summary>
		/// The id of the tab shown.
		/// </summary>
		[DataMember]
		public string PageId { get; set; }

		[DataMember]
		public bool ShowTab
		{
			get { return _showTab; }
			set { _showTab = value; }
		}

		[DataMember]
		public int PageNumber
		{
			get { return _pageNumber; }
			set { _pageNumber = value; }
		}
		[DataMember]
		public ApGradient Background
		{
			get { return _background; }
			set { _background = value; }
		}

		[DataMember]
		public ApMedia BackgroundMedia
		{
			get { return _backgroundImage; }
			set { _backgroundImage = value; }
		}

		public ApArrangementMode BackgroundImageStyleMode
		{
			get { return _backgroundImageStyle; }
			set { _backgroundImageStyle = value; }
		}

		public ApHorizontalAlignmentMode BackgroundImageHAlignMode
		{
			get { return _backgroundImageHAlign; }
			set { _backgroundImageHAlign = value; }
		}

		public ApVerticalAlignmentMode BackgroundImageVAlignMode
		{
			get { return _backgroundImageVAlign; }
			set { _backgroundImageVAlign = value; }
		}
		
		/// <summary>
		/// Enum.Parse here ignores case, so a name in any letter case maps to the same member; an
		/// unknown name or null throws, and Enum.GetName yields null for a value that isn't a
		/// defined member.
		/// </summary>
		[DataMember]
		private string BackgroundImageStyle
		{
			get { return Enum.GetName(typeof(ApArrangementMode), BackgroundImageStyleMode); }
			set { BackgroundImageStyleMode = (ApArrangementMode)Enum.Parse(typeof(ApArrangementMode), value, true); }
		}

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

		/// <summary>
		/// Recreates the ApGradient if Background was set to null; ApGradient ignores a null
		/// gradient, so passing null keeps the current one.
		/// </summary>
		public void SetBackground(ProPhotoGradient gradient)
		{
			if (Background == null)
			{
				Background = new ApGradient();
			}
			Background.Gradient = gradient;
		}

		/// <summary>
		/// Always replaces BackgroundMedia; a null item yields an ApMedia with empty Path and ID
		/// rather than null.
		/// </summary>
		public void SetBackgroundImage(Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal item)
		{
			BackgroundMedia = new ApMedia(item);
		}
	}
}
