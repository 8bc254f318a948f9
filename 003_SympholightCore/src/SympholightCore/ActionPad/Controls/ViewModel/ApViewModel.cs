using System;
using System.IO;
using System.Linq;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Content;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
	public abstract class ApViewModel : IDisposable
	{
		#region Private Members

		private bool _isDisposed;

		private readonly DesignTimeContentObject _spec;

		private readonly IActionPadPropertyControl _actionPadPropertyControl;

		private readonly MediaManager _mediaManager;

		private string _json;

		private bool _silentUpdate;

		#endregion
		#region Constructors

		protected ApViewModel(DesignTimeContentObject designTimeContentObject, IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
		{
			_spec = designTimeContentObject;
			_actionPadPropertyControl = actionPadPropertyControl;
			_mediaManager = mediaManager;
			// Initialize unhooks before hooking, so repeated calls don't add duplicate
			// subscriptions of this handler.
			_spec.Owner.PropertyChanged += OwnerOnPropertyChanged;
		}

		#endregion
		#region IDisposable Implementation

		public void Dispose()
		{
			// A second call returns here, so the handler is removed and the spec released only
			// once.
			if (_isDisposed) return;

			_isDisposed = true;
			UnhookEvents();
			_spec.Release();
		}

		#endregion

		#region Public Properties

		public DesignTimeContentObject Spec
		{
			get { return _spec; }
		}

		public IActionPadPropertyControl ActionPadPropertyControl
		{
			get { return _actionPadPropertyControl; }
		}

		public MediaManager MediaManager
		{
			get { return _mediaManager; }
		}

		public virtual string Json
		{
			get { return _json; }
			set { _json = value; }
		}

		#endregion
		#region View Model Events

		public event EventHandler<ApScriptContentUpdatedEventArgs> ApScriptContentUpdatedViewModel;

		#endregion
		#region Public Methods

		/// <summary>
		/// Detaching the handler while loading keeps the property writes made from JSON from
		/// reaching OnPropertyChanged.
		/// </summary>
		public void Initialize(string json)
		{
			UnhookEvents();
			UpdatePropertyFromJson(json);
			HookupEvents();
		}

		public void Initialize()
		{
			UnhookEvents();
			LoadDefaultProperty();
			HookupEvents();
		}

		public virtual void UpdatePropertyFromJson(string json)
		{
			var rectData = JsonHelper.Deserialize<ApRectData>(json);
			Spec.SetPropertyValue(ApBasic.PropertyId, rectData.ID);
			Spec.SetPropertyValue(ApBasic.PropertyTag, rectData.Tag);
			Spec.SetPropertyValue(ApBasic.PropertyParentId, rectData.ParentID);
			Spec.SetPropertyValue(BaseContentClass.PropertyDisplayName, rectData.ActionPadDisplayName);
			Spec.SetPropertyValue(BaseContentClass.PropertyIdentifier, rectData.ActionPadID);
			// Tab objects get only identity and naming; position, size, z-order and visibility
			// apply to every other type.
			if (Spec.Type != ApTab.Type)
			{
				Spec.SetPropertyValue(ApRect.PropertyPosition, rectData.LeftTopPosition);
				Spec.SetPropertyValue(ApRect.PropertySize, rectData.WidthHeightSize);
				Spec.SetPropertyValue(ApRect.PropertyZIndex, rectData.ZIndex);
				Spec.SetPropertyValue(ApRect.PropertyVisible, rectData.IsVisible);
			}
		}

		public virtual void UpdateAttributeFromJson(string json)
		{

		}

		public virtual void OnApPropertyUpdated(object sender, ApPropertyUpdatedEventArgs args)
		{
			// The flag makes OwnerOnPropertyChanged drop the change event this assignment raises,
			// so an update arriving through this method isn't passed to OnPropertyChanged.
			_silentUpdate = true;
			Spec.GetProperty(args.Descriptor).Value = args.Value;
			_silentUpdate = false;
		}

		public virtual void OnApPropertyAttributeUpdated(object sender, ApPropertyAttributeUpdatedEventArgs args)
		{
			Spec.GetProperty(args.Descriptor).Description.AddAttributes(args.PropertyAttribute);
		}

		#endregion
		#region Protected Methods

		protected void FireApScriptContentUpdated(string json, string tabid)
		{
			// Handlers run before Json is updated, so during the event Json still holds the
			// previous value.
			if (ApScriptContentUpdatedViewModel != null)
			{
				ApScriptContentUpdatedViewModel(this, new ApScriptContentUpdatedEventArgs(json, tabid));
			}
			Json = json;
		}

		protected void OwnerOnPropertyChanged(object sender, DesignTimePropertyEventArgs designTimePropertyEventArgs)
		{
			// The handler sits on the owner, so this check keeps only properties whose owner
			// object is this Spec.
			if (!_silentUpdate && designTimePropertyEventArgs.Property.OwnerObject == Spec)
			{
				OnPropertyChanged(designTimePropertyEventArgs.Property);
			}
		}

		protected virtual void OnPropertyChanged(DesignTimeProperty property)
		{
		}

		protected virtual void LoadDefaultProperty()
		{
		}

		protected void UpdateImageProperty(DesignTimeProperty<MediaLibraryImageItem> property, string imagePath, string imageRelativePath)
		{
			if (string.IsNullOrEmpty(imageRelativePath))
			{
				property.Value = null;
				return;
			}

			if (imageRelativePath.StartsWith(@"file://", StringComparison.Ordinal))
			{
				if (File.Exists(imagePath))
				{
					property.Value = ImportImageToMediaLibrary(imagePath);
				}
			}
			else if (imageRelativePath.StartsWith(@"guid://", StringComparison.Ordinal))
			{
				string imageName = Path.GetFileName(imageRelativePath);
				var imageId = new Guid(imageName);
				property.Value = MediaLibraryItemFromID(imageId);
			}
			else
			{
				property.Value = null;
			}
		}

		#endregion
		#region Private Methods

		private void HookupEvents()
		{
			Spec.Owner.PropertyChanged += OwnerOnPropertyChanged;
		}

		private void UnhookEvents()
		{
			Spec.Owner.PropertyChanged -= OwnerOnPropertyChanged;
		}

		private MediaLibraryImageItem MediaLibraryItemFromID(Guid reference)
		{
			// Returns null when no item has that Id or the match isn't an image item.
			return MediaManager.GetMediaItems().FirstOrDefault(mediaLibraryItem => mediaLibraryItem.Id == reference) as MediaLibraryImageItem;
		}

		/// <summary>
		/// Reuses an item whose transcoded path equals the file path; otherwise adds the file under
		/// the first image-category node, named after the file without extension, or temp when that
		/// is empty. Returns null when no such folder exists or Add returns a non-image item.
		/// </summary>
		private MediaLibraryImageItem ImportImageToMediaLibrary(string reference)
		{
			MediaLibraryImageItem mediaLibraryItem =
					MediaManager.GetMediaItems().FirstOrDefault(item => item.TranscodedFilePath == reference) as MediaLibraryImageItem;

			if (mediaLibraryItem == null)
			{
				var iamgeFolder =
					MediaManager.Library.Elements.FirstOrDefault(
						item => item.ItemType == MediaTopologyType.Node && item.Category == MediaFileType.Image);
				if (iamgeFolder != null)
				{
					var imageName = Path.GetFileNameWithoutExtension(reference);
					if (string.IsNullOrEmpty(imageName))
					{
						imageName = @"temp";
					}
					mediaLibraryItem = MediaManager.Add(this, imageName, reference, iamgeFolder.Id, MediaTopologyType.Image, MediaFileType.Image) as
						MediaLibraryImageItem;
				}
			}
			return mediaLibraryItem;
		}

		#endregion

	}
}
