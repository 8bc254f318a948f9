/*
 * Adds a minimum to time spans and routes accepted lengths through the timeline editor. Values are
 * converted to the same 10 ms units as the base class, and negative spans are made positive first.
 * A value below the minimum is stored as the minimum directly. Any other value is passed to the
 * timeline editor inside one undo transaction, and the length the editor returns is what gets
 * stored.
 */
namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
    using System;
    using Torverex.Content.Model;
    using Sympholight.Commands;
    using Sympholight.Timeline.Control;
    using LogManager = log4net.LogManager;

    /// <summary>
    /// Specialization of the <see cref="TimePropertyDataAccessor"/> for time span properties that 
    /// are clamped to a minimum time.
    /// </summary>
    internal sealed class TimeSpanPropertyDataAccessor : TimePropertyDataAccessor
    {
        /// <summary>
        /// The minimum is in the same 10 ms units as the stored value.
        /// </summary>
        private readonly long minimumTime;

        private readonly TimeLineEditor timeLineEditor;

        private readonly ICommandManager undoRedoManager;

        private readonly bool readOnly;

        public TimeSpanPropertyDataAccessor(DesignTimeProperty property, long minimumTime, TimeLineEditor timeLineEditor, bool showAutomationInfo,
          RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category) :
          base(property, showAutomationInfo, runtime, undoRedoManager, focus, category)
        {
            this.minimumTime = minimumTime;
            this.timeLineEditor = timeLineEditor;
            this.undoRedoManager = undoRedoManager;
            // The property is read-only when it belongs to the content of the sequence currently
            // open in the timeline editor. This is decided once at construction.
            this.readOnly = this.timeLineEditor.CurrentSequence.Owner == property.OwnerObject.Owner;
        }

    public override bool IsReadOnly { get { return this.readOnly; } }

    /// <summary>
    /// It is never merged, so multi-selection does not apply one duration to several tracks.
    /// </summary>
    public override bool IsMergable { get { return false; } }

        public override object Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                long newValue;
                if (value is TimeSpan)
                {
                    TimeSpan replacementValue = (TimeSpan)value;
                    if (replacementValue.Ticks < 0)
                        replacementValue = replacementValue.Negate();
                    // Converts to the base class's 10 ms units; 1.5 s gives 150
                    // here.
                    newValue = replacementValue.Ticks / (TimeSpan.TicksPerMillisecond * 10);
                }
                else if (value is long)
                    newValue = (long)value;
                else
                    newValue = 0;

                if (newValue < this.minimumTime) // Clamp to the minimum allowed.
                    base.Value = this.minimumTime;
                else
                {
                    try
                    {
                        using (this.undoRedoManager.CreateTransaction("Set Property", "Property Update"))
                        {
                            // The editor may adjust the requested length, so its returned value is
                            // stored instead of newValue. Both steps run inside the same
                            // transaction.
                            long length = this.timeLineEditor.RecordTrackChanges(this.Property.OwnerObject, this.Property, newValue);
                            base.Value = length;
                        }
                    }
                    catch (Exception e)
                    {
                        // As in the merged accessor, failures are logged and swallowed, so the
                        // grid keeps whatever value is then read back.
                        LogManager.GetLogger("/Sympholight/Error").Error("Undo/Redo transaction was not correctly created while trying to change the duration of a track", e);
                    }
                }
            }
        }
    }
}
