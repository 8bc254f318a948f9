using System;

using Torverex.Content.Model;
using Sympholight.Commands;
using Sympholight.Timeline.Control;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	/// <summary>
	/// The start or length of a sequence item or effect layer, stored in microseconds and shown as
	/// a time. A start is kept from going before the end of the previous item on its track; a
	/// negative previous end (the length) sets no such bound.
	/// </summary>
	public class SequenceItemStartPropertyDataAccessor : ContentObjectPropertyDataAccesssor
	{
		private readonly long previousItemEnd;

		public SequenceItemStartPropertyDataAccessor(DesignTimeProperty targetProperty, long previousItemEnd, TimeLineEditor editor, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category)
			: base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category)
		{
			this.previousItemEnd = previousItemEnd;
		}

		public override Type ValueType
		{
			get { return typeof(TimeSpan); }
		}

		public override object Value
		{
			// One tick is a tenth of a microsecond.
			get { return new TimeSpan((long)base.Value * 10); }
			set
			{
				var us = value is TimeSpan ? ((TimeSpan)value).Ticks / 10 : 0;
				base.Value = this.previousItemEnd >= 0 ? Math.Max(us, this.previousItemEnd) : us;
			}
		}
	}
}
