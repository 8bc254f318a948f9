using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Specialized;
using ICommand = System.Windows.Input.ICommand;
using CommandManager = Sympholight.Commands.CommandManager;
using Torverex.Contracts.Internal.Common;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using Sympholight.Common.Commands;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Persistence;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// View model of the workflow editor over the show's design-time workflow model: one
    /// <see cref="TabViewModel" /> per tab of the model, the current tab, and the template
    /// commands of the block library.
    /// </summary>
    public sealed class WorkflowViewModel : AbstractModelBase, IDisposable
    {
        private readonly IDesignTimeWorkflowModel _workflowModel;
        private readonly ICommandManager _undoRedoManager;
        private readonly CommandManager.FocusDelegate _setFocus;
        private readonly string _workflowTemplatesPath;
        private readonly string _templateFileExtension;
        private readonly IPersistentWorkflowTemplateImporter _templateImporter;
        private readonly ObservableCollection<TabViewModel> _tabs = new ObservableCollection<TabViewModel>();
        private TabViewModel _currentTab;
        private ICommand _deleteTemplate;
        private ICommand _openTemplateForEdit;
        private ICommand _importTemplate;

        public WorkflowViewModel(IDesignTimeWorkflowModel workflowModel, ICommandManager undoRedoManager, CommandManager.FocusDelegate setFocus, string workflowTemplatesPath, string templateFileExtension, IPersistentWorkflowTemplateImporter templateImporter)
        {
            _templateImporter = templateImporter;
            _workflowModel = workflowModel;
            _undoRedoManager = undoRedoManager;
            _setFocus = setFocus;
            _workflowTemplatesPath = workflowTemplatesPath;
            _templateFileExtension = templateFileExtension;

            CreateTabs();
            _workflowModel.TabListChanged += HandleTabListChanged;
            _workflowModel.SilentUpdateEnded += HandleTabListChanged;
            _workflowModel.TemplateEditListChanged += HandleTabListChanged;
            _workflowModel.CurrentTabChanged += HandleCurrentTabChanged;
        }

        public IDesignTimeWorkflowModel WorkflowModel
        {
            get { return _workflowModel; }
        }

        public ICommandManager UndoRedoManager
        {
            get { return _undoRedoManager; }
        }

        public ObservableCollection<TabViewModel> Tabs
        {
            get { return _tabs; }
        }

        /// <summary>
        /// The tab shown; follows the model's current tab.
        /// </summary>
        public TabViewModel CurrentTab
        {
            get { return _currentTab; }
            private set
            {
                if (value != _currentTab)
                {
                    _currentTab = value;
                    OnPropertyChanged(nameof(CurrentTab));
                    OnPropertyChanged(nameof(IsCurrentTabTemplate));
                }
            }
        }

        /// <summary>
        /// True while the current tab edits a template.
        /// </summary>
        public bool IsCurrentTabTemplate
        {
            get { return _workflowModel.CurrentTab is WorkflowTemplateModel; }
        }

        /// <summary>
        /// Deletes the template whose id is the parameter.
        /// </summary>
        public ICommand DeleteTemplate
        {
            get
            {
                return _deleteTemplate ?? (_deleteTemplate = new RelayCommand(
                               param => _undoRedoManager.RecordCommand(new DeleteTemplateCommand(_workflowModel, (Guid)param, _workflowTemplatesPath, _templateFileExtension, _setFocus)),
                               IsKnownTemplate));
            }
        }

        /// <summary>
        /// Opens the template whose id is the parameter in a tab for editing.
        /// </summary>
        public ICommand OpenTemplateForEdit
        {
            get
            {
                return _openTemplateForEdit ?? (_openTemplateForEdit = new RelayCommand(
                               param => _undoRedoManager.RecordCommand(new EditTemplateCommand(_workflowModel, (Guid)param, _setFocus)),
                               IsKnownTemplate));
            }
        }

        /// <summary>
        /// Imports a template file picked by the user: the template (brought up to the current
        /// workflow model) joins the template list and is kept in the templates folder as
        /// <c>&lt;template id&gt;.&lt;extension&gt;</c>, as a saved template is.
        /// </summary>
        public ICommand ImportTemplate
        {
            get { return _importTemplate ?? (_importTemplate = new RelayCommand(param => ExecuteImportTemplate())); }
        }

        /// <summary>
        /// Reads the templates kept in the templates folder into the template list.
        /// </summary>
        public void LoadTemplates()
        {
            Directory.CreateDirectory(_workflowTemplatesPath);
            foreach (string file in Directory.GetFiles(_workflowTemplatesPath, "*." + _templateFileExtension))
            {
                IPersistentWorkflowTemplate template;
                if (_templateImporter.Import(file, out template))
                    _workflowModel.AddTemplate(template.TemplateId, template);
            }
        }

        /// <summary>
        /// The view model of the tab with the given id, or null.
        /// </summary>
        public TabViewModel FindTab(Guid tabId)
        {
            for (int i = 0; i < _tabs.Count; ++i)
            {
                if (_tabs[i].Id == tabId)
                {
                    return _tabs[i];
                }
            }
            return null;
        }

        public void Dispose()
        {
            _workflowModel.TabListChanged -= HandleTabListChanged;
            _workflowModel.SilentUpdateEnded -= HandleTabListChanged;
            _workflowModel.TemplateEditListChanged -= HandleTabListChanged;
            _workflowModel.CurrentTabChanged -= HandleCurrentTabChanged;
            DisposeTabs();
        }

        private void ExecuteImportTemplate()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "*." + _templateFileExtension + "|*." + _templateFileExtension };
            IPersistentWorkflowTemplate template;
            if (dialog.ShowDialog() != true || !_templateImporter.Import(dialog.FileName, out template))
                return;
            _workflowModel.AddOrReplaceTemplate(template.TemplateId, template);
            using (var stream = new FileStream(Path.Combine(_workflowTemplatesPath, template.TemplateId + "." + _templateFileExtension), FileMode.Create, FileAccess.Write, FileShare.None))
                new XmlSerializer(typeof(PersistentWorkflowTemplate)).Serialize(stream, template);
        }

        private bool IsKnownTemplate(object param)
        {
            return param is Guid && _workflowModel.TemplateList.ContainsKey((Guid)param);
        }

        private void CreateTabs()
        {
            for (int i = 0; i < _workflowModel.TabList.Count; ++i)
            {
                WorkflowTemplateModel templateTab = _workflowModel.TabList[i] as WorkflowTemplateModel;
                _tabs.Add(templateTab != null
                                  ? CreateTemplateTab(templateTab)
                                  : new TabViewModel(this, _workflowModel.TabList[i].TabIdentifier, _undoRedoManager, _setFocus));
            }
            // The model keeps the edit tabs of template instances in its template edit list.
            for (int i = 0; i < _workflowModel.TemplateEditList.Count; ++i)
            {
                _tabs.Add(CreateTemplateTab(_workflowModel.TemplateEditList[i]));
            }
            UpdateCurrentTab();
        }

        /// <summary>
        /// A tab editing a template. A template opened for editing has its own registered model
        /// (saved and exported from the tab); a template instance has none.
        /// </summary>
        private TabViewModel CreateTemplateTab(WorkflowTemplateModel templateTab)
        {
            bool isTemplateModelInstance = _workflowModel.FindRegisteredModel(templateTab.TemplateId) == null;
            return new TemplateViewModel(this, _workflowModel, templateTab.TabIdentifier, templateTab.TemplateId, templateTab.TemplateBlockId,
                                         isTemplateModelInstance, _workflowTemplatesPath, _templateFileExtension, _undoRedoManager, _setFocus);
        }

        private void DisposeTabs()
        {
            for (int i = 0; i < _tabs.Count; ++i)
            {
                _tabs[i].Dispose();
            }
            _tabs.Clear();
        }

        private void UpdateCurrentTab()
        {
            IWorkflowTabModel current = _workflowModel.CurrentTab;
            CurrentTab = current == null ? null : FindTab(current.TabIdentifier);
        }

        private void HandleTabListChanged(object sender, EventArgs e)
        {
            // The tab view models are rebuilt from the model's tab list, also after a show load,
            // which changes tabs and blocks silently.
            DisposeTabs();
            CreateTabs();
        }

        private void HandleCurrentTabChanged(object sender, ValueEventArgs<IWorkflowTabModel> e)
        {
            UpdateCurrentTab();
        }
    }
}
