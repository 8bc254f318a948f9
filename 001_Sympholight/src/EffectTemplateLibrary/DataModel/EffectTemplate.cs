using System;
using System.Windows.Media.Imaging;
using SympholightCore.ShowManagement.Persistence.EffectTemplates;

namespace Sympholight.EffectTemplateLibrary.DataModel
{
	/// <summary>
	/// One effect template of the library: its persistent data (as read from or written to the
	/// template file), the icon shown for it and the id it is known by.
	/// </summary>
	public class EffectTemplate
	{
		public EffectTemplate(PersistentEffectTemplate templateData, BitmapSource icon, Guid templateId)
		{
			TemplateData = templateData;
			Icon = icon;
			TemplateId = templateId;
		}

		public PersistentEffectTemplate TemplateData { get; }

		public BitmapSource Icon { get; }

		public Guid TemplateId { get; }
	}
}
