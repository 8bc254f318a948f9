/*
 * Renames a workflow template in the model's template registry, in its template file and in an
 * open editor tab, and can undo each of these. ExecuteCore deep-copies the registered template
 * before renaming it in place and rewrites its file. It then snapshots and renames the open
 * editor's first template tab and its tab block. Finally it tells the unique-name component about
 * the change. UnExecuteCore uses the stored copy and the old name to reverse the same steps,
 * skipping any part that Execute found nothing to change in.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Torverex.Base.Data;
using log4net;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Persistence;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// Command to rename the workflow template.
    /// </summary>
    public class RenameWorkflowTemplateCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _model;
        private readonly Guid _templateId;
        /// <summary>
        /// Set from the registered template and then, when an editor is open, from its tab name, so
        /// the tab name wins when both exist.
        /// </summary>
        private string _oldTemplateName;
        private readonly string _newTemplateName;
        private readonly string _workFlowTemplatesPath;
        private readonly string _templateFileExtension;
        private readonly UniqueNameComponent _uniqueNameComponent;
        /// <summary>
        /// Deep copy of the registered template taken before renaming; it stays null when the
        /// template was not registered at Execute time.
        /// </summary>
        private IPersistentWorkflowTemplate _oldRegisteredPersistenTemplate;
        /// <summary>
        /// Snapshot of the open editor's template; UnExecuteCore only checks it for null to know
        /// that an editor was renamed.
        /// </summary>
        private IPersistentWorkflowTemplate _oldOpenedPersistenTemplate;

        public RenameWorkflowTemplateCommand(IDesignTimeWorkflowModel model, Guid templateId, string newTemplateName, string workflowTemplatesPath, string templateFileExtension, CommandManager.FocusDelegate focus, UniqueNameComponent uniqueNameComponent)
            : base(focus)
        {
            _model = model;
            _templateId = templateId;
            _newTemplateName = newTemplateName;
            _workFlowTemplatesPath = workflowTemplatesPath;
            _templateFileExtension = templateFileExtension;
            _uniqueNameComponent = uniqueNameComponent;
        }

        protected override void ExecuteCore()
        {
            IDesignTimeWorkflowModel openedModel = _model.FindRegisteredModel(_templateId);

            IPersistentWorkflowTemplate storedTemplate;
            if (_model.TemplateList.TryGetValue(_templateId, out storedTemplate))
            {
                // The copy is needed because storedTemplate itself is renamed and registered again
                // below, so it no longer holds the old state.
                _oldRegisteredPersistenTemplate = storedTemplate.GetDeepCopy();
                _oldTemplateName = storedTemplate.Name;

                _model.RemoveTemplate(_templateId);
                storedTemplate.Name = _newTemplateName;
                _model.AddTemplate(_templateId, storedTemplate);

                // Files are named after the template id, not its name, so renaming rewrites the
                // content of the same file instead of moving it.
                string filePath = Path.Combine(_workFlowTemplatesPath, _templateId.ToString() + @"." + _templateFileExtension);
                // The new content is written to a temporary file first and replaces the old file
                // only afterwards; if writing fails, the error is only logged and the old file remains.
                string tempPath = filePath + ".tmp";
                try
                {
                    using (var fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        XmlSerializer xml = new XmlSerializer(typeof(PersistentWorkflowTemplate));
                        xml.Serialize(fs, storedTemplate);
                    }
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    File.Move(tempPath, filePath);
                }
                catch (Exception ex)
                {
                    ILog log = LogManager.GetLogger("Workflow", "RenameCommand");
                    log.Error("An error occured while saving the workflow template.", ex);
                }
            }

            if (openedModel != null)
            {
                _oldOpenedPersistenTemplate = PersistentModelWriter.SavePersistentTemplate(openedModel.TemplateEditList[0]);
                // The first entry of TemplateEditList is the one renamed; its tab name overrides
                // the registry name taken above.
                _oldTemplateName = openedModel.TemplateEditList[0].TabName;

                openedModel.TemplateEditList[0].TabName = _newTemplateName;
                // The block whose id equals the tab identifier gets the same new display name,
                // keeping it in step with the tab.
                openedModel.FindBlockByBlockId(openedModel.TemplateEditList[0].TabIdentifier).DisplayName = _newTemplateName;
            }

            // The unique-name component is only updated when both names are known; if neither
            // source had the template, the old name stays null and nothing changes.
            if (!string.IsNullOrEmpty(_oldTemplateName) && !string.IsNullOrEmpty(_newTemplateName))
            {
                _uniqueNameComponent.ChangeName(_oldTemplateName, _newTemplateName);
            }

        }

        protected override void UnExecuteCore()
        {
            if (_oldRegisteredPersistenTemplate != null)
            {
                IPersistentWorkflowTemplate storedTemplate;
                // The old copy goes back into the registry only if the id is still registered; the
                // file below is rewritten with it either way.
                if (_model.TemplateList.TryGetValue(_templateId, out storedTemplate))
                {
                    _model.RemoveTemplate(_templateId);
                    _model.AddTemplate(_templateId, _oldRegisteredPersistenTemplate);
                }

                // Same temporary-file sequence as in ExecuteCore, with the pre-rename copy as
                // content.
                string filePath = Path.Combine(_workFlowTemplatesPath, _templateId.ToString() + @"." + _templateFileExtension);
                string tempPath = filePath + ".tmp";
                try
                {
                    using (var fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        XmlSerializer xml = new XmlSerializer(typeof(PersistentWorkflowTemplate));
                        xml.Serialize(fs, _oldRegisteredPersistenTemplate);
                    }
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    File.Move(tempPath, filePath);
                }
                catch (Exception ex)
                {
                    ILog log = LogManager.GetLogger("Workflow", "RenameCommand");
                    log.Error("An error occured while saving the workflow template.", ex);
                }
            }

            if (_oldOpenedPersistenTemplate != null)
            {
                // The tab may have been closed since Execute; only a still registered opened
                // model is restored.
                IDesignTimeWorkflowModel openedModel = _model.FindRegisteredModel(_templateId);
                if (openedModel != null)
                {
                    openedModel.TemplateEditList[0].TabName = _oldTemplateName;
                    openedModel.FindBlockByBlockId(openedModel.TemplateEditList[0].TabIdentifier).DisplayName = _oldTemplateName;
                }
            }

            if (!string.IsNullOrEmpty(_oldTemplateName) && !string.IsNullOrEmpty(_newTemplateName))
            {
                // Reverses the name mapping made by ExecuteCore, under the same condition that
                // both names are non-empty.
                _uniqueNameComponent.ChangeName(_newTemplateName, _oldTemplateName);
            }
        }
    }
}
