/*
 * Loads a workflow template from an XML file and brings it up to the newest template and model
 * versions it accepts. Import deserializes the file, rejects versions beyond that range, then
 * repeatedly asks the registered updaters to migrate it. RegisterWorkflowTemplateUpdater must be
 * called beforehand; without any updaters, only templates already at the newest versions import.
 * Every failure is logged and reported as false rather than thrown.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;
using System.Xml.Serialization;

using log4net;

using Torverex.Contracts;

using A;

using SympholightCore.Workflow.Persistence;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;

#endregion

namespace SympholightCore.ShowManagement.Persistence
{
	public class PersistentWorkflowTemplateImporter : IPersistentWorkflowTemplateImporter
	{
		#region Constructors

		public PersistentWorkflowTemplateImporter()
		{

		}

		#endregion

		/// <summary>
		/// Null and duplicate updaters are rejected, so each instance is consulted at most once per
		/// pass.
		/// </summary>
		public void RegisterWorkflowTemplateUpdater(IPersistentWorkflowTemplateUpdater templateUpdater)
		{
			if(templateUpdater == null)
			{
				throw new ArgumentNullException(OPS.K(154801));
			}

			if(this.m_templateUpdaters.Contains(templateUpdater))
			{
				throw new ArgumentException(OPS.K(154832));
			}

			this.m_templateUpdaters.Add(templateUpdater);
		}

		public Boolean Import(String filePath, out IPersistentWorkflowTemplate importedTemplate)
		{
			importedTemplate = null;

			if(String.IsNullOrEmpty(filePath) == true || File.Exists(filePath) == false)
			{
				this.m_logger.Error(OPS.K(154933));
				return false;
			}

			try
			{
				// Create a new XmlSerializer and deserialize the template from the file.

				var workflowTemplateSerializer = new XmlSerializer(typeof(PersistentWorkflowTemplate));

				// FileShare.ReadWrite lets the file be read while another process still has it
				// open for writing.
				using(FileStream templateFileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					try
					{
						using (var xmlReader = XmlReader.Create(templateFileStream, new XmlReaderSettings() { CheckCharacters = false }))
						{
							importedTemplate = (PersistentWorkflowTemplate)workflowTemplateSerializer.Deserialize(xmlReader);
						}
					}
					catch (InvalidOperationException invalidOperationException)
					{
						this.m_logger.Error(OPS.K(155105), invalidOperationException);
						return false;
					}
				}
			}
			catch (SecurityException securityException)
			{
				this.m_logger.Error(OPS.K(155285), securityException);
				return false;
			}
			catch (IOException ioException)
			{
				this.m_logger.Error(OPS.K(155501), ioException);
				return false;
			}
			catch (UnauthorizedAccessException unauthorizedAccessException)
			{
				this.m_logger.Error(OPS.K(155691), unauthorizedAccessException);
				return false;
			}

			// See if the template version is within the range we are aware of.
			Int32 templateFileVersion = importedTemplate.PersistentWorkflowTemplateVersion;
			Int32 modelFileVersion = importedTemplate.TargetWorkflowModelVersion;

			// Only model version 13 and template version 0 or lower are known; a higher value of
			// either is refused.
			if(modelFileVersion > 13 || templateFileVersion > 0)
			{
				this.m_logger.Error(OPS.K(155949));
				return false;
			}

			// Caps the migration passes so updaters that keep reporting success without reaching
			// the target cannot loop forever.
			const Int32 c_maxUpdates = 50;
			Int32 updateCounter = 0;

			// For example, template 0 with model 11: one pass moves it to 12, a second to 13, and
			// the loop ends with true.
			while (templateFileVersion < 0 || modelFileVersion < 13)
			{ 
				updateCounter++;

				// The ref lets an updater replace the template object as well as change it.
				Boolean updated = this.UpdateTemplatePersistentModel(ref importedTemplate);

				// This means that we have updated the template.
				if(updated == true)
				{
					importedTemplate.HasUnsavedUpdaterChanges = true;
					this.m_templateUpdateLogger.Info(String.Format(OPS.K(156149), modelFileVersion, templateFileVersion, importedTemplate.TargetWorkflowModelVersion, importedTemplate.PersistentWorkflowTemplateVersion));
				}

				// Determine again to check if we are supporting this template file and model file version combination.

				templateFileVersion = importedTemplate.PersistentWorkflowTemplateVersion;
				modelFileVersion = importedTemplate.TargetWorkflowModelVersion;

				// Versions are re-read before this check, so a pass that both updates and reaches
				// the target exits via the loop condition instead; importedTemplate stays set even
				// when false is returned.
				if(updated == false || updateCounter >= c_maxUpdates)
				{
					this.m_templateUpdateLogger.Warn(OPS.K(156246));
					return false;
				}
			}

			return true;
		}

		private Boolean UpdateTemplatePersistentModel(ref IPersistentWorkflowTemplate importedTemplate)
		{
			// The first updater, in registration order, whose supported lists contain both current
			// versions performs the update; others are not tried in that pass.
			foreach(IPersistentWorkflowTemplateUpdater templateUpdater in this.m_templateUpdaters)
			{
				if(templateUpdater.GetSupportedWorkflowTemplateVersions().Contains(importedTemplate.PersistentWorkflowTemplateVersion) == true &&  
				   templateUpdater.GetSupportedWorkflowModelVersions().Contains(importedTemplate.TargetWorkflowModelVersion) == true)
				{
					return templateUpdater.UpdateTemplate(ref importedTemplate);
				}
			}

			return false;
		}

		#region Fields
		private readonly ILog m_logger = LogManager.GetLogger(OPS.K(4360), OPS.K(4373));
		private readonly ILog m_templateUpdateLogger = LogManager.GetLogger(OPS.K(5983), OPS.K(4373));

		private readonly List<IPersistentWorkflowTemplateUpdater> m_templateUpdaters = new List<IPersistentWorkflowTemplateUpdater>();

		#endregion
	}
}
