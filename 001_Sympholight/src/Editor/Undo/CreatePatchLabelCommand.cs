/*
 * Adds one text label to a layout as an undoable command and removes it again on undo. Label
 * settings come in one of two ways: as separate values, which ExecuteCore turns into a LayoutLabel
 * on its first run, or as a persisted label, which the constructor converts at once. The layout is
 * stored as its model plus its ID and is looked up again on each execute and undo. The same
 * LayoutLabel instance is added and removed on every redo and undo.
 */
using System;
using Sympholight.Commands;
using Torverex.Base.Data.Arrangement;
using Torverex.Scripting.Compatibility;
using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine;
using SympholightCore.Arrangement;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using FocusDelegate = Sympholight.Commands.CommandManager.FocusDelegate;

namespace Sympholight.Commands.Layouts
{
	public class CreatePatchLabelCommand : AbstractCommand
	{
		private readonly LayoutManager _layoutManager;
		private readonly ProPhotoColor _backgroundColor;
		private readonly string _comment;
		private readonly string _font;
		private readonly double _fontSize;
		private readonly FontStretch _fontStretch;
		private readonly FontStyle _fontStyle;
		private readonly FontWeight _fontWeight;
		private readonly ProPhotoColor _foregroundColor;
		private readonly double _height;
		private readonly HorizontalAlignment _horizontalAlignment;
		private readonly Guid _layoutId;
		private readonly LayoutModel _layoutModel;
		private readonly int _posX;
		private readonly int _posY;
		private readonly double _rotation;
		private readonly string _text;
		private readonly VerticalAlignment _verticalAlignment;
		private readonly double _width;
		private LayoutLabel _label;

		/// <summary>
		/// Short form for a plain label: left and bottom alignment, no rotation, an empty comment,
		/// black text on a default-valued background colour, and normal Arial type.
		/// </summary>
		public CreatePatchLabelCommand(LayoutManager layoutManager, Layout layout, string text, double fontSize, int posX, int posY, double width, double height, FocusDelegate focus) : this(layoutManager, layout, text, fontSize, HorizontalAlignment.Left, VerticalAlignment.Bottom, posX, posY, width, height, 0.0f, "", ProPhotoColors.Black, default(ProPhotoColor), "Arial", FontStretch.Normal, FontStyle.Normal, FontWeight.Normal, focus)
		{
		}

		public CreatePatchLabelCommand(LayoutManager layoutManager, Layout layout, string text, double fontSize, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, int posX, int posY, double width, double height, double rotation, string comment, ProPhotoColor foregroundColor, ProPhotoColor backgroundColor, string font, FontStretch fontStretch, FontStyle fontStyle, FontWeight fontWeight, FocusDelegate focus) : base(focus)
		{
			_layoutManager = layoutManager;
			// Only the layout's ID and model are kept, not the Layout object itself. ExecuteCore
			// and UnExecuteCore resolve the Layout from these two values each time they run.
			_layoutId = layout.ID;
			_layoutModel = layout.Model;

			_text = text;
			_fontSize = fontSize;

			// Positional attributes
			_horizontalAlignment = horizontalAlignment;
			_verticalAlignment = verticalAlignment;
			_posX = posX;
			_posY = posY;
			_width = width;
			_height = height;
			_rotation = rotation;

			// Personalization attributes
			_comment = comment;
			_foregroundColor = foregroundColor;
			_backgroundColor = backgroundColor;

			// Font attributes
			_font = font;
			_fontStretch = fontStretch;
			_fontStyle = fontStyle;
			_fontWeight = fontWeight;
		}

		public CreatePatchLabelCommand(LayoutManager layoutManager, Layout layout, PersistentLabel persistentLabel, FocusDelegate focus) : base(focus)
		{
			_layoutManager = layoutManager;
			_layoutId = layout.ID;
			_layoutModel = layout.Model;

			// Setting Label here makes ExecuteCore skip building a label. The text, font, colour
			// and position fields keep their default values and are never read on this path.
			Label = PersistentLayoutModelReader.GetLayoutLabel(layout, persistentLabel);
		}

		public LayoutLabel Label
		{
			get { return _label; }
			private set { _label = value; }
		}

		protected override void ExecuteCore()
		{
			var layout = _layoutModel.GetLayout(_layoutId);

			// Label is null only on the first execute of a command built from separate values.
			// Every later redo reuses the label created here, so the same object and Guid come
			// back each time.
			if (Label == null)
			{
				Label = new LayoutLabel(layout, _text, _comment, _width, _height, Guid.NewGuid(), _posX, _posY, 0, _rotation, 0, 0)
				{
					Text = _text,
					FontSize = _fontSize,
					HorizontalAlignment = _horizontalAlignment,
					VerticalAlignment = _verticalAlignment,
					Comment = _comment,
					ForegroundColor = _foregroundColor,
					BackgroundColor = _backgroundColor,
					Font = _font,
					FontStretch = _fontStretch,
					FontStyle = _fontStyle,
					FontWeight = _fontWeight
				};
			}

			layout.AddItems(false, Label);
			// Both execute and undo set IsDirty to true on the layout's model after changing it.
			layout.Model.IsDirty = true;
		}

		protected override void UnExecuteCore()
		{
			var layout = _layoutModel.GetLayout(_layoutId);

			// RemoveItems takes indices rather than elements, so the label is mapped back to its
			// index in the layout as it stands at undo time.
			layout.RemoveItems(layout.LayoutElementsToIndices(Label));
			layout.Model.IsDirty = true;
		}

		/// <summary>
		/// Returns true, so this command reports that it can be undone through
		/// UnExecuteCore.
		/// </summary>
		protected override bool CoreCanUnExecute()
		{
			return true;
		}
	}
}
