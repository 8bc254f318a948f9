/*
 * Drives a workflow template tab and keeps the tab's IsDirty flag in step with the registered
 * model, except when the tab shows a template model instance. Save can ask about unsynced updater
 * changes, can copy the stored template file to a path the user picks, and then records a
 * SaveTemplateCommand with the undo/redo manager. Export writes the first edited template as XML
 * to a chosen file. Tabs that show a template model instance can neither save nor export.
 */
using System;
using System.Windows;

using Torverex.Scripting.Compatibility.Properties;

using log4net;

using Microsoft.Win32;

using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using Sympholight.MessageBoxThemed;
using Sympholight.Workflow.View;

using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Persistence;


using MessageBox = Sympholight.MessageBoxThemed.MessageBox;

namespace Sympholight.Workflow.ViewModel
{
  public sealed class TemplateViewModel : TabViewModel
  {
    /// <summary>
    /// This folder is the source of the file copy on save, and it is also passed on to
    /// SaveTemplateCommand.
    /// </summary>
    private readonly string _workflowTemplatesPath;
    private readonly string _templateFileExtension;
    private readonly bool _isTemplateModelInstance;

    private readonly IDesignTimeWorkflowModel _generalWorkflowModel;
    private readonly Guid _templateId;
    private readonly Guid _templateBlockId;

    public TemplateViewModel(WorkflowViewModel owner, IDesignTimeWorkflowModel generalWorkflowModel, Guid tabId, Guid templateId, Guid templateBlockId, bool isTemplateModelInstance, string workflowTemplatesPath, string templateFileExtension, ICommandManager undoRedoManager, CommandManager.FocusDelegate setFocus)
      : base(owner, tabId, undoRedoManager, setFocus)
    {
      _workflowTemplatesPath = workflowTemplatesPath;
      _templateFileExtension = templateFileExtension;
      _isTemplateModelInstance = isTemplateModelInstance;

      _generalWorkflowModel = generalWorkflowModel;
      _templateId = templateId;
      _templateBlockId = templateBlockId;

      // The properties read here return the fields assigned just above, so those assignments must
      // come first.
      if (!IsTemplateModelInstance)
      {
        var workflowModel = GeneralWorkflowModel.FindRegisteredModel(TemplateId);

        //setup dirty flag
        IsDirty = workflowModel.IsDirty;
        // From here on, each change the model raises is copied into IsDirty, which is what enables
        // or disables saving through OnCanExecuteSaveTab.
        workflowModel.IsDirtyChanged += OnWorkflowModelIsDirtyChanged;
      }
    }

    public IDesignTimeWorkflowModel GeneralWorkflowModel
    {
      get { return _generalWorkflowModel; }
    }

    public bool IsTemplateModelInstance
    {
      get { return _isTemplateModelInstance; }
    }

    public Guid TemplateId
    {
      get { return _templateId; }
    }

    public Guid TemplateBlockId
    {
      get { return _templateBlockId; }
    }

    #region SaveAs

    /// <summary>
    /// The outcome is set by the question below. Cancel, or closing the box, ends the method with
    /// nothing recorded. No skips the file copy but still records the command. Yes, or no question
    /// at all, tries the copy and then records the command.
    /// </summary>
    protected override void OnExecuteSaveTab(object templateName)
    {
      //we will ask template logic updater prsentation is different from the updater logic for now.
      bool save = true;
        

      // This looks the model up by the tab Id, not by TemplateId, and the result may be null. The
      // question below and the copy step further down both check for null and an empty edit list.
      var workflowModel = Owner.WorkflowModel.FindRegisteredModel(Id);
      IPersistentWorkflowTemplate template;

      // Short-circuit order guards each step: the null test comes before Count, Count comes before
      // indexing [0], and TryGetValue comes before reading HasUnsavedUpdaterChanges.
      if (workflowModel != null && workflowModel.TemplateEditList.Count >= 1 && workflowModel.TemplateList.TryGetValue(workflowModel.TemplateEditList[0].TemplateId, out template) && template.HasUnsavedUpdaterChanges)
      {
        var result = MessageBox.Show(Resources.UPDATEER_AND_TEMPLATE_ARE_NOT_IN_SYNC, Resources.TEMPLATE_LOGIC_UPDATER, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        // MessageBoxResult.None covers a box that was closed without a choice, and it is handled
        // like Cancel.
        switch (result)
        {
          case MessageBoxResult.None:
          case MessageBoxResult.Cancel:
            return;
          case MessageBoxResult.No:
            save = false;
            break;
          case MessageBoxResult.Yes:
          case MessageBoxResult.OK:
            save = true;
            break;
          default:
            break;
        }
      }

      // save is still true when the question was never asked, so a model that has an edit entry
      // goes straight to the dialog.
      if (save && workflowModel != null && workflowModel.TemplateEditList.Count >= 1)
      {
        // Configure save file dialog box
        var dlg = new SaveFileDialog
        {
          FileName = Name,
          Title = Resources.SAVE_DIALOG_TITLE,
          DefaultExt = _templateFileExtension,
          Filter = string.Format(Resources.SAVE_DIALOG_FILTER, _templateFileExtension)
        };

        var result = dlg.ShowDialog();
        if (result == true)
        {
          string filename = dlg.FileName;

          // copy playlist template file to user dir
          string templateSourceFile = System.IO.Path.Combine(_workflowTemplatesPath,
            string.Format(Resources.TEMPLATE_FILE_NAME, workflowModel.TemplateEditList[0].TemplateId, _templateFileExtension));
          // Copy failures are only logged, and the save command is still recorded after this
          // block. The catch order is required: DirectoryNotFoundException and
          // PathTooLongException must come before IOException, and ArgumentNullException must come
          // before ArgumentException.
          try
          {
            // The overwrite flag lets File.Copy replace a file that the dialog has already
            // confirmed for overwriting.
            System.IO.File.Copy(templateSourceFile, filename, true);
          }
          catch (ArgumentNullException ex)
          {
            LogManager.GetLogger(Resources.CompatibilityAssemblyName, Resources.WorkflowFileName).Error(Resources.LogWhereArgumentNullException, ex);
          }
          catch (System.Security.SecurityException ex)
          {
            LogManager.GetLogger(Resources.CompatibilityAssemblyName, Resources.WorkflowFileName).Error(Resources.LogWhereSecurityException, ex);
          }
          catch (UnauthorizedAccessException ex)
          {
            LogManager.GetLogger(Resources.CompatibilityAssemblyName, Resources.WorkflowFileName).Error(Resources.LogWhereUnauthorizedAccessException, ex);
          }
          catch (System.IO.PathTooLongException ex)
          {
            LogManager.GetLogger(Resources.CompatibilityAssemblyName, Resources.WorkflowFileName).Error(Resources.LogWherePathTooLongException, ex);
          }
          catch (ArgumentException ex)
          {
            LogManager.GetLogger(Resources.CompatibilityAssemblyName, Resources.WorkflowFileName).Error(Resources.LogWhereArgumentException, ex);
          }
          catch (System.IO.DirectoryNotFoundException ex)
          {
            LogManager.GetLogger(Resources.CompatibilityAssemblyName, Resources.WorkflowFileName).Error(Resources.LogWhereDirectoryNotFoundException, ex);
          }
          catch (System.IO.IOException ex)
          {
            LogManager.GetLogger(Resources.CompatibilityAssemblyName, Resources.WorkflowFileName).Error(Resources.LogWhereIOException, ex);
          }
          catch (NotSupportedException ex)
          {
            LogManager.GetLogger(Resources.CompatibilityAssemblyName, Resources.WorkflowFileName).Error(Resources.LogWhereNotSupportedException, ex);
          }
        }
      }
        
        
        //Update rest.
      UndoRedoManager.RecordCommand(new SaveTemplateCommand(Owner.WorkflowModel, Id, _workflowTemplatesPath, _templateFileExtension, SetFocusDelegate));
    }

    protected override bool OnCanExecuteSaveTab(object obj)
    {
      // Save is available only for a dirty tab that is not a template model instance.
      return IsTemplateModelInstance ? false : IsDirty;
    }

    /// <summary>
    /// Unlike save, this writes the in-memory template through PersistentModelWriter instead of
    /// copying the stored file. No undo command is recorded.
    /// </summary>
    protected override void OnExecuteExportTemplate(object obj)
    {
      if (IsTemplateModelInstance)
      {
        return;
      }

      // Configure save file dialog box
      var dlg = new SaveFileDialog
      {
        Title = Resources.EXPORT_DIALOG_TITLE,
        DefaultExt = Torverex.Scripting.Compatibility.Properties.Resources.LocalTemplateFileExtension + _templateFileExtension,
        Filter = string.Format(Resources.SAVE_DIALOG_FILTER, _templateFileExtension),
        FileName = Name
      };

      var result = dlg.ShowDialog();
      if (result == true)
      {
        string filename = dlg.FileName;

        // The lookup happens only after the user confirms a file. If there is no model or no edit
        // entry, the method returns quietly and the chosen file is not created.
        var workflowModel = this.Owner.WorkflowModel.FindRegisteredModel(Id);
        if (workflowModel == null || workflowModel.TemplateEditList.Count < 1)
        {
          return;
        }
        var persistentModel = PersistentModelWriter.SavePersistentTemplate(workflowModel.TemplateEditList[0]);

        try
        {
          // FileMode.Create replaces an existing file, so a failed serialization can leave a
          // partly written file. FileShare.Read lets other readers open the file while it is being
          // written.
          using (var fs = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
          {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(PersistentWorkflowTemplate));
            serializer.Serialize(fs, persistentModel);
          }
          LogManager.GetLogger(Resources.CompatibilityAssemblyName, Resources.WorkflowFileName).Info("Template " + Name + " exported");
        }
        catch (Exception ex)
        {
          LogManager.GetLogger(Resources.CompatibilityAssemblyName, Resources.WorkflowFileName).Error("Template " + Name + " export error: " + ex.Message, ex);
        }
      }
    }
    /// <summary>
    /// This has the same condition as the early return in OnExecuteExportTemplate.
    /// </summary>
    protected override bool OnCanExecuteExportTemplate(object obj)
    {
      return IsTemplateModelInstance == false;
    }

    #endregion

    private void OnWorkflowModelIsDirtyChanged(object sender, EventArgs e)
    {
      // The sender is always the model that was subscribed in the constructor, so the cast matches
      // that subscription.
      var model = (IDesignTimeWorkflowModel)sender;
      IsDirty = model.IsDirty;
    }
  }
}
