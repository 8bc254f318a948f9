/*
 * Abstract factory for ApViewModel instances: it stores the content object type, property control
 * and media manager given at construction and exposes them read-only, and each subclass implements
 * CreateInstance to build a view model for one design-time content object.
 */
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
	public abstract class ApViewModelFactory
	{
		#region Private Members

		private readonly ContentObjectType _type;
		private readonly IActionPadPropertyControl _actionPadPropertyControl;
		private readonly MediaManager _mediaManager;
		#endregion

		#region Constructors

		protected ApViewModelFactory(ContentObjectType type, IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
		{
			_type = type;
			_actionPadPropertyControl = actionPadPropertyControl;
			_mediaManager = mediaManager;
		}

		#endregion
		#region Public Properties

		public ContentObjectType Type
		{
			get { return _type; }
		}

		public IActionPadPropertyControl ActionPadPropertyControl
		{
			get { return _actionPadPropertyControl; }
		}

		public MediaManager MediaManager
		{
			get { return _mediaManager; }
		}

		#endregion
		#region Public Methods

		public abstract ApViewModel CreateInstance(DesignTimeContentObject designTimeContentObject);

		#endregion
	}
}
