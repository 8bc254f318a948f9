/*
 * Deletes a workflow template as an undoable command: it removes the template from the model's
 * template list and deletes its file, and undo puts both back. The file path is built the same way
 * in both directions from the templates folder, the template id, an MF.IQ separator and the
 * extension.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using A;
using log4net;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Persistence;

namespace Sympholight.Commands.Workflow
{
	public class DeleteTemplateCommand : AbstractCommand
	{

		public DeleteTemplateCommand(IDesignTimeWorkflowModel model, Guid templateId, string workflowTemplatesPath, string templateFileExtension, CommandManager.FocusDelegate focus) : base(focus)
		{
			this.model = model;
			this.templateId = templateId;
			this.workflowTemplatesPath = workflowTemplatesPath;
			this.templateFileExtension = templateFileExtension;
		}

		protected override void ExecuteCore()
		{
			// The template object is stored in the field only here. If the id is not in the list,
			// nothing is removed from the model, yet the file is still deleted when it exists.
			if (this.model.TemplateList.TryGetValue(this.templateId, out this.template))
			{
				this.model.RemoveTemplate(this.templateId);
			}
			string text = Path.Combine(this.workflowTemplatesPath, this.templateId.ToString() + MF.IQ(66745) + this.templateFileExtension);
			if (File.Exists(text))
			{
				File.Delete(text);
			}
		}

		protected override void UnExecuteCore()
		{
			// The stored template is added back before the file is rewritten, so the model is
			// restored even if writing fails.
			this.model.AddTemplate(this.templateId, this.template);
			try
			{
				using (FileStream fileStream = new FileStream(Path.Combine(this.workflowTemplatesPath, this.templateId.ToString() + MF.IQ(66745) + this.templateFileExtension), (FileMode)OF.IQ(92643), (FileAccess)OF.IQ(92647), (FileShare)OF.IQ(92651)))
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(PersistentWorkflowTemplate));
					xmlSerializer.Serialize(fileStream, this.template);
				}
			}
			catch (Exception ex)
			{
				// Any failure while writing the file is logged and not rethrown, so undo still
				// finishes with the template back in the model.
				LogManager.GetLogger(MF.IQ(4123), MF.IQ(68431)).Error(MF.IQ(279084), ex);
			}
		}

		private readonly IDesignTimeWorkflowModel model;

		private readonly Guid templateId;

		private IPersistentWorkflowTemplate template;

		private readonly string workflowTemplatesPath;

		private readonly string templateFileExtension;
	}
}
