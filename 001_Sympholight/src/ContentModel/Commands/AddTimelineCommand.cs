using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using Sympholight.Commands;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using Torverex.Content.Model.Sequencer;

namespace Sympholight.ContentModel.Commands
{
	/// <summary>
	/// A command that restores the content objects and layout of a cloned timeline on undo.
	/// </summary>
	internal sealed class AddTimelineCommand : AbstractCommand
	{
		#region Fields

		readonly TimelineCloneEditor editor;

		readonly DesignTimeContent designContent;

		readonly RuntimeContent originalContent;

		PersistentTimelineLayoutModel afterModel;

		protected PersistentContentObject[] beforeModel;

		PersistentModelReader persistentModelReader;

		private PersistentModelReader PersistentModelReader
		{
			get
			{
				// Created on first use and then reused, so property references left pending by
				// several ReadContentObject calls are resolved together.
				return this.persistentModelReader ?? (this.persistentModelReader = new PersistentModelReader(this.designContent, new List<ContentObjectType>(this.originalContent.RegisteredTypes)));
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes an instance of the <see cref="AddTimelineCommand"/>
		/// </summary>
		/// <param name="timelineEditor">The timeline clone editor.</param>
		/// <param name="designContent">The <see cref="DesignTimeContent"/>.</param>
		/// <param name="content">The <see cref="RuntimeContent"/>.</param>
		/// <param name="focus">The focus delegate.</param>
		public AddTimelineCommand(TimelineCloneEditor timelineEditor, DesignTimeContent designContent, RuntimeContent content, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			this.editor = timelineEditor;
			this.designContent = designContent;
			this.originalContent = content;
		}

		#endregion

		/// <summary>
		/// Executes the add command.
		/// </summary>
		protected override void ExecuteCore()
		{
			// The layout is saved on every execute, so after a redo undo restores the layout of
			// the latest execute.
			var model = new PersistentTimelineLayoutModelWriter(this.editor.Model);
			this.afterModel = (PersistentTimelineLayoutModel)model.SaveToPersistentModel();

			// If the before model has not been set, set it now.
			if (this.beforeModel == null)
			{
				var items = this.designContent.Elements.ToArray();

				this.beforeModel = new PersistentContentObject[items.Length];
				for (var i = 0; i < items.Length; i += 1)
				{
					this.beforeModel[i] = PersistentModelWriter.GetPersistentObject(items[i]);
				}
			}
		}

		/// <summary>
		/// Unexecutes the add command.
		/// </summary>
		protected override void UnExecuteCore()
		{
			var timelineControlModel = this.editor.Model;
			Sympholight.Timeline.Control.TimelineCloneEditor timeLineCloneEditor = editor;
			// Clears the editor before the old objects and the saved layout are loaded again.
			timeLineCloneEditor.Editor.Clear();

			Torverex.Content.Model.ObjectRefCollectionDesignTimeProperty items = (Torverex.Content.Model.ObjectRefCollectionDesignTimeProperty)(this.editor.OriginalSequence.GetProperty(Torverex.Content.Model.Sequence.PropertyItems));

			foreach (PersistentContentObject desc in this.beforeModel)
			{
				// Objects still present in the content are skipped, so only missing ones are
				// recreated and none are duplicated.
				if (this.designContent.Find(desc.ID) != null)
					continue;
				DesignTimeContentObject dobject;
				this.PersistentModelReader.ReadContentObject(desc, out dobject);

				if (dobject != null)
				{
					// Only sequence items are added back to the original sequence's items
					// collection; other objects are only recreated.
					if (dobject.Type.ContentClass.IsKindOf(SequenceItem.Class))
					{
						items.AddCollectionValue(dobject);
					}
				}
				// The reference returned by the reader is released once the object has been added
				// where needed.
				if (dobject != null) dobject.Release();
			}
			// Must come after all objects are read, so references between restored objects can
			// resolve.
			this.PersistentModelReader.ResolvePendingProperties();
			A.PersistentTimelineLayoutModelReader timelineCloneModel = new A.PersistentTimelineLayoutModelReader(timelineControlModel, this.designContent);
			timelineCloneModel.LoadFromPersistentModel(this.afterModel);

			//Update TimeLineEditor
			timelineControlModel.Control.ReLoad();
		}

		/// <summary>
		/// Checks if the command can be executed.
		/// </summary>
		/// <returns><c>true</c> if the command can be executed, otherwise <c>false</c>.</returns>
		protected override bool CoreCanExecute()
		{
			return (this.editor != null);
		}

		/// <summary>
		/// Checks if the command can be unexecuted.
		/// </summary>
		/// <returns><c>true</c> if the command can be unexecuted, otherwise <c>false</c>.</returns>
		protected override bool CoreCanUnExecute()
		{
			// Undo needs the layout saved by execute, so it is possible only after an execute.
			return (this.afterModel != null);
		}
	}
}
