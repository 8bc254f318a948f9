using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;

namespace SympholightCore.ActionPad
{
	/// <summary>
	/// The core's side of the ActionPads: the design-time content the editor builds them in, the
	/// runtime content they run in, and the working folder their files are unpacked to (the one
	/// WebTouch serves "/webtouch/objectmedia" from). The action triggers and the editor's
	/// control factories are given the library. The runtime content gets the factories of the
	/// pads, their tabs and the image, frame, slider, page information, color picker and label controls from
	/// it, so that the show's pads run (and WebTouch finds them).
	/// </summary>
	public sealed class ActionPadLibrary : Torverex.Content.ActionPad.Controls.ViewModel.IActionPadPropertyControl
	{
		public ActionPadLibrary(DesignTimeContent designTimeContent, RuntimeContent runTimeContent, string workingDirectory)
		{
			if (designTimeContent == null)
			{
				throw new ArgumentNullException(nameof(designTimeContent));
			}
			if (runTimeContent == null)
			{
				throw new ArgumentNullException(nameof(runTimeContent));
			}
			this.DesignTimeContent = designTimeContent;
			this.RunTimeContent = runTimeContent;
			this.workingDirectory = workingDirectory;

			runTimeContent.Register(ApContentFactory.Instance);
			runTimeContent.Register(BLTabImpl.Factory);
			runTimeContent.Register(Torverex.Content.ActionPad.Controls.ImageControlFactory.Instance);
			runTimeContent.Register(ApIFrameFactory.Default);
			runTimeContent.Register(A.ApSliderFactory.Instance);
			runTimeContent.Register(A.ApPageInformationFactory.Instance);
			runTimeContent.Register(ApColorPickerFactory.K);
			runTimeContent.Register(ApColorPickerWheelFactory.K);
			// The label's runtime object resolves no tab pages, so it needs no handler.
			runTimeContent.Register(Torverex.Content.ActionPad.Controls.LabelControlFactory.GetInstance(null));
		}

		public DesignTimeContent DesignTimeContent { get; }

		public RuntimeContent RunTimeContent { get; }

		/// <summary>
		/// Raised when the editor's property view is to show the controls' values again.
		/// </summary>
		public event EventHandler ApRefreshProperty;

		/// <summary>
		/// Asks the active editor page for the name of the tab page of the given ID.
		/// </summary>
		public event Func<string, string> ApGetTabpageName;

		/// <summary>
		/// The color action of the content object that has the identifier <paramref name="name"/>, or null.
		/// </summary>
		public Torverex.Content.ActionPad.Controls.Data.ColorActionObject GetColorActionObject(string name)
		{
			var spec = this.DesignTimeContent.GetObjectByIdentifier(name);
			return spec == null ? null : new Torverex.Content.ActionPad.Controls.Data.ColorActionObject(spec);
		}

		/// <summary>
		/// The colour actions a colour picker can be mapped to, as the editor's property view offers
		/// them: none, then each design-time object whose class has the colour property a picker
		/// writes to (<see cref="ContentClass.PropertyActionColorIdentifier"/>).
		/// </summary>
		public IEnumerable<Torverex.Content.ActionPad.Controls.Data.ColorActionObject> ColorActionObjects =>
			new[] { new Torverex.Content.ActionPad.Controls.Data.ColorActionObject(null) }.Concat(this.DesignTimeContent.Elements
				.Where(e => e.FindPropertyByIdentifier(ContentClass.PropertyActionColorIdentifier) != null)
				.Select(e => new Torverex.Content.ActionPad.Controls.Data.ColorActionObject(e)));

		/// <summary>
		/// The properties the editor's property view shows for the controls of a theme page. Which
		/// properties a theme holds is not in this tree: the list is empty, so the controls of a
		/// theme page show no properties.
		/// </summary>
		public IReadOnlyList<ContentObjectPropertyDescriptor> WhiteListForTheme { get; } = new ContentObjectPropertyDescriptor[0];

		private readonly string workingDirectory;
	}
}
