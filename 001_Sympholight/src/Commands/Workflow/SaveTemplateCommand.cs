/*
 * Saves the open editor's template into the model's template registry and to its XML file, and can
 * undo the save. ExecuteCore raises the template version and converts the edited template to its
 * persistent form. It keeps a deep copy of any template already registered under that id,
 * registers the new one and writes the file. The editor's dirty flag is cleared only after a
 * successful write. UnExecuteCore either puts back the previous registered template and file, or
 * removes the new registration and file when there was none before.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using log4net;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Persistence;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// Command to save the template.
    /// </summary>
    public class SaveTemplateCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _model;
        private readonly Guid _templateId;
        private IPersistentWorkflowTemplate _previousPersistentTemplate;
        private readonly string _workFlowTemplatesPath;
        private readonly string _templateFileExtension;
        /// <summary>
        /// Dirty state of the open editor when the command was created, false if no editor was
        /// open; undo restores it.
        /// </summary>
        private readonly bool _previousIsDirty;
        /// <summary>
        /// Stays Guid.Empty until a save registers a template, which lets undo tell a skipped
        /// ExecuteCore from a first-time save.
        /// </summary>
        private Guid _registeredTemplateId;

        public SaveTemplateCommand(IDesignTimeWorkflowModel model, Guid templateId, string workflowTemplatesPath, string templateFileExtension, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _model = model;
            _templateId = templateId;
            _workFlowTemplatesPath = workflowTemplatesPath;
            _templateFileExtension = templateFileExtension;
            IDesignTimeWorkflowModel openedModel = _model.FindRegisteredModel(_templateId);
            _previousIsDirty = openedModel?.IsDirty ?? false;
        }

        protected override void ExecuteCore()
        {
            IDesignTimeWorkflowModel workflowModel = _model.FindRegisteredModel(_templateId);
            if (workflowModel == null)
            {
                // Without an opened editor there is nothing to save, and undo then has nothing to
                // revert.
                return;
            }


            WorkflowTemplateModel templateToSave = workflowModel.TemplateEditList[0];
            // Each run, redo included, raises the version by one: a version of 3 is stored as 4,
            // and a later redo stores 5.
            templateToSave.Version++;

            IPersistentWorkflowTemplate workflowTemplate = PersistentModelWriter.SavePersistentTemplate(workflowModel.TemplateEditList[0]);
            IPersistentWorkflowTemplate oldTemplate;
            if (_model.TemplateList.TryGetValue(workflowTemplate.TemplateId, out oldTemplate))
            {
                // The copy is made before AddOrReplaceTemplate, so it holds the template that was
                // registered before this save.
                _previousPersistentTemplate = oldTemplate.GetDeepCopy();
            }

            _model.AddOrReplaceTemplate(workflowTemplate.TemplateId, workflowTemplate);
            _registeredTemplateId = workflowTemplate.TemplateId;

            // The file name uses the id passed to the constructor, while the registry uses the id
            // from the serialized template.
            string filePath = Path.Combine(_workFlowTemplatesPath, _templateId + @"." + _templateFileExtension);
            try
            {
                // FileMode.Create truncates an existing file, so the file is overwritten in place;
                // on failure the error is logged and the editor stays dirty.
                using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    XmlSerializer xmlPNTW = new XmlSerializer(typeof(PersistentWorkflowTemplate));
                    xmlPNTW.Serialize(fs, workflowTemplate);
                }
                workflowModel.IsDirty = false;
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Workflow", "SaveCommand");
                log.Error("An error occured while saving the workflow template.", ex);
            }
        }

        protected override void UnExecuteCore()
        {
            string filePath = Path.Combine(_workFlowTemplatesPath, _templateId + @"." + _templateFileExtension);

            // A previous copy means the template existed before this save: registry and file are
            // restored, and the dirty flag is reset to its state at construction.
            if (_previousPersistentTemplate != null)
            {
                _model.AddOrReplaceTemplate(_previousPersistentTemplate.TemplateId, _previousPersistentTemplate);
                try
                {
                    using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        XmlSerializer xmlPNTW = new XmlSerializer(typeof(PersistentWorkflowTemplate));
                        xmlPNTW.Serialize(fs, _previousPersistentTemplate);
                    }

                    IDesignTimeWorkflowModel workflowModel = _model.FindRegisteredModel(_templateId);
                    workflowModel.IsDirty = _previousIsDirty;
                }
                catch (Exception ex)
                {
                    ILog log = LogManager.GetLogger("Workflow", "SaveCommand");
                    log.Error("An error occured while saving the workflow template..", ex);
                }
            }
            else if (_registeredTemplateId != Guid.Empty)
            {
                // No previous copy but a registered id means this save created the template, so
                // its registration and its file are removed.
                _model.RemoveTemplate(_registeredTemplateId);
                File.Delete(filePath);
            }
        }
    }
}
