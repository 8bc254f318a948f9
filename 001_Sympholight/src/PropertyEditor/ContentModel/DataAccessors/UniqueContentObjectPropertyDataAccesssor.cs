using System.ComponentModel;

using Torverex.Content.Model;
using Sympholight.Commands;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	/// <summary>
	/// The identifier of a content object: a new identifier that the original content already
	/// holds for another object gets the first free number appended, so identifiers stay unique.
	/// </summary>
	public class UniqueContentObjectPropertyDataAccesssor : ContentObjectPropertyDataAccesssor
	{
		private readonly DesignTimeContent originalContent;

		public UniqueContentObjectPropertyDataAccesssor(DesignTimeProperty targetProperty, DesignTimeContent originalContent, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category = null, TypeConverter converter = null)
			: base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category, converter)
		{
			this.originalContent = originalContent;
		}

		public override object Value
		{
			get { return base.Value; }
			set
			{
				var identifier = value as string;
				if (string.IsNullOrEmpty(identifier) || identifier == (string)this.Property.Value)
				{
					return;
				}

				base.Value = this.originalContent.GetUniqueIdentifier(this.Property.OwnerObject.Type, identifier);
			}
		}
	}
}
