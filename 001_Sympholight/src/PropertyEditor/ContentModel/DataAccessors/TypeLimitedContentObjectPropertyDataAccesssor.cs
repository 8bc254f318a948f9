using System;
using System.Collections;
using System.Collections.Generic;

using Torverex.Content.Model;
using Sympholight.Commands;
using Sympholight.Commands.Content;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	/// <summary>
	/// An object reference that owns its object: the row offers the types allowed (null for none),
	/// and picking a type puts a new object of that type in the property, as one undoable step.
	/// </summary>
	public class TypeLimitedContentObjectPropertyDataAccesssor : ContentObjectPropertyDataAccesssor
	{
		private readonly List<ContentObjectType> types;
		private readonly ICommandManager undoRedoManager;
		private readonly CommandManager.FocusDelegate focus;
		private readonly ContentObjectPropertyEditor gridControl;

		public TypeLimitedContentObjectPropertyDataAccesssor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category, List<ContentObjectType> types, ContentObjectPropertyEditor gridControl)
			: base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category)
		{
			this.types = types;
			this.undoRedoManager = undoRedoManager;
			this.focus = focus;
			this.gridControl = gridControl;
		}

		public override Type ValueType
		{
			get { return typeof(ContentObjectType); }
		}

		public override IEnumerable StandardValues
		{
			get { return this.types; }
		}

		public override bool IsLimitedToStandardValues
		{
			get { return true; }
		}

		public override object Value
		{
			get { return (this.Property.Value as DesignTimeContentObject)?.Type; }
			set
			{
				var type = value as ContentObjectType;
				if (type == (this.Property.Value as DesignTimeContentObject)?.Type)
				{
					return;
				}

				var content = this.Property.OwnerObject.Owner;
				var transaction = this.undoRedoManager.CreateTransaction("Change object type", "Change object type");
				DesignTimeContentObject newObject = null;
				if (type != null)
				{
					var id = Guid.NewGuid();
					this.undoRedoManager.RecordCommand(new CreateDesignTimeObjectCommand(content, type, id, this.focus));
					newObject = content.Find(id);
				}
				base.Value = newObject;
				transaction.Commit();

				// The rows of the new object replace those of the old one.
				this.gridControl.Refresh();
			}
		}
	}
}
