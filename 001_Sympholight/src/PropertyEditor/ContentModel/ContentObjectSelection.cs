using System.Collections.Generic;
using Torverex.Content.Model;

namespace Sympholight.PropertyEditor.ContentModel
{
	/// <summary>
	/// Several content objects the property inspector edits together (a multi-selection); only the
	/// properties all of them have are shown.
	/// </summary>
	public sealed class ContentObjectSelection
	{
		public IList<DesignTimeContentObject> Items { get; } = new List<DesignTimeContentObject>();
	}
}
