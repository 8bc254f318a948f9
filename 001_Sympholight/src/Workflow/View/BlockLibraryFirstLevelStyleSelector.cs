using System.Windows;
using System.Windows.Controls;
using Sympholight.Workflow.ViewModel;

namespace Sympholight.Workflow.View
{
	/// <seealso cref="System.Windows.Controls.StyleSelector" />
	public class BlockLibraryFirstLevelStyleSelector : StyleSelector
	{
		/// <summary>
		///   Selects a System.Windows.Controls.Style based on custom logic.
		/// </summary>
		/// <param name="item">The data object for which to select the style.</param>
		/// <param name="container">The data-bound object.</param>
		/// <returns>
		///   Returns a System.Windows.Style or null. The default value is null.
		/// </returns>
		public override Style SelectStyle(object item, DependencyObject container)
		{
			Style style = StandardStyle;

			if (item is TreeNodeItem node)
			{
				// Only a node whose display name is exactly "Template" gets the template style;
				// everything else, including non-node items, gets the standard style.
				if (node.DisplayName == "Template")
				{
					style = TemplateStyle;
				}
			}

			// Returns null when the matching style property is unset, which leaves the container's
			// default style in place.
			return style;
		}

		/// <summary>
		///   Gets or sets the standard style.
		/// </summary>
		public Style StandardStyle { get; set; }

		/// <summary>
		///   Gets or sets the template style.
		/// </summary>
		public Style TemplateStyle { get; set; }
	}
}
