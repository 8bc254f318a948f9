using System;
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
	public sealed class ActionPadLibrary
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
			runTimeContent.Register(A.NLS.K);
			runTimeContent.Register(A.FLS.K);
			runTimeContent.Register(ApColorPickerFactory.K);
			runTimeContent.Register(ApColorPickerWheelFactory.K);
			// The label's runtime object resolves no tab pages, so it needs no handler.
			runTimeContent.Register(Torverex.Content.ActionPad.Controls.LabelControlFactory.GetInstance(null));
		}

		public DesignTimeContent DesignTimeContent { get; }

		public RuntimeContent RunTimeContent { get; }

		private readonly string workingDirectory;
	}
}
