/*
 * Offers the design-time objects of a reference property's content class as the only choices in
 * the property grid. The constructor rejects any other property type, and StandardValues reads the
 * owning content each time it is asked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Torverex.Content.Model;
using Torverex.Base.Utils;
using Sympholight.Commands;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	internal sealed class ObjectRefPropertyDataAccessor : ContentObjectPropertyDataAccesssor
	{
		private readonly bool withSorting;

		public ObjectRefPropertyDataAccessor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category, bool withSorting)
			: base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category)
		{
			this.withSorting = withSorting;

			if (!(targetProperty.Description.Type is ObjectRefPropertyType))
			{
				throw new ArgumentException("Wrong type for accessor.");
			}
		}

		public override IEnumerable StandardValues
		{
			get
			{
				if (withSorting)
				{
					// Sorted mode keeps objects with a non-empty display name and orders them by
					// display name with StringLogicalComparer.
					var sortedElements = new List<DesignTimeContentObject>(Property.OwnerObject.Owner.
						GetElementsByClass(((ObjectRefPropertyType)Property.Description.Type).ContentClass).
						Where(cur => string.IsNullOrEmpty(cur.GetPropertyValue(BaseContentClass.PropertyDisplayName)) == false));
					sortedElements.Sort((a, b) => StringLogicalComparer.Compare(a.GetPropertyValue(BaseContentClass.PropertyDisplayName), b.GetPropertyValue(BaseContentClass.PropertyDisplayName)));

					return sortedElements;
				}
				else
				{
					// Unsorted mode filters on the identifier instead, keeps the order
					// GetElementsByClass gives and returns a lazy query that is evaluated when
					// enumerated.
					return Property.OwnerObject.Owner.
						GetElementsByClass(((ObjectRefPropertyType)Property.Description.Type).ContentClass).
						Where(cur=>string.IsNullOrEmpty(cur.GetPropertyValue(BaseContentClass.PropertyIdentifier)) == false);
				}
			}
		}

		/// <summary>
		/// Values outside StandardValues cannot be entered.
		/// </summary>
		public override bool IsLimitedToStandardValues
		{
			get { return true; }
		}
	}
}
