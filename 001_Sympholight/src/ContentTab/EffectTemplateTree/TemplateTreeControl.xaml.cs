using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Sympholight.EffectTemplateLibrary.DataModel;
using Sympholight.EffectTemplateLibrary.ViewModel;

namespace Sympholight.ContentTab.EffectTemplateTree
{
    /// <summary>
    /// The effect template tree in the Content tab's library tool window: the common and the user
    /// templates of the library; a template dragged onto the timeline is placed there (the timeline
    /// takes an <see cref="EffectTemplateView"/>).
    /// </summary>
    public partial class TemplateTreeControl : UserControl
    {
        private EffectTemplates _templates;
        private Point _dragStart;

        public TemplateTreeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The library the tree lists (already initialized); the main window hands it on.
        /// </summary>
        public EffectTemplates EffectTemplates
        {
            get { return _templates; }
            set
            {
                if (_templates != null)
                {
                    _templates.UserTemplateAdded -= TemplatesChanged;
                    _templates.UserTemplateRemoved -= TemplatesChanged;
                }

                _templates = value;

                if (_templates != null)
                {
                    _templates.UserTemplateAdded += TemplatesChanged;
                    _templates.UserTemplateRemoved += TemplatesChanged;
                }

                Refill();
            }
        }

        private EffectTemplateView SelectedTemplate => Tree.SelectedItem as EffectTemplateView;

        private void TemplatesChanged(object sender, EffectTemplate template) => Refill();

        private void Refill()
        {
            CommonTemplatesItem.ItemsSource = _templates?.CommonTemplates.Select(t => new EffectTemplateView(t, false)).ToList();
            UserTemplatesItem.ItemsSource = _templates?.UserTemplates.Select(t => new EffectTemplateView(t, true)).ToList();
        }

        private void CanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedTemplate?.IsEditable == true;
        }

        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _templates.DeleteUserTemplate(SelectedTemplate.Template);
        }

        private void NameBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && SelectedTemplate?.IsEditable == true)
            {
                SelectedTemplate.Template.TemplateData.Name = NameBox.Text;
                _templates.SaveUserTemplate(SelectedTemplate.Template);
                Refill();
            }
        }

        private void ImportClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "*.template|*.template", Multiselect = true };

            if (_templates != null && dialog.ShowDialog() == true)
            {
                foreach (var fileName in dialog.FileNames)
                {
                    var template = _templates.LoadTemplate(fileName, true);

                    if (template != null)
                    {
                        _templates.AddUserTemplate(template);
                    }
                }
            }
        }

        private void ExportClick(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { Filter = "*.template|*.template", FileName = SelectedTemplate.Name };

            if (dialog.ShowDialog() == true)
            {
                EffectTemplates.SaveTemplate(SelectedTemplate.Template, dialog.FileName);
            }
        }

        private void TreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ExportButton.IsEnabled = SelectedTemplate != null;
        }

        private void TreePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(Tree);
        }

        private void TreePreviewMouseMove(object sender, MouseEventArgs e)
        {
            var distance = e.GetPosition(Tree) - _dragStart;

            if (e.LeftButton == MouseButtonState.Pressed && SelectedTemplate != null &&
                (System.Math.Abs(distance.X) > SystemParameters.MinimumHorizontalDragDistance ||
                 System.Math.Abs(distance.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                DragDrop.DoDragDrop(Tree, new DataObject(typeof(EffectTemplateView), SelectedTemplate), DragDropEffects.Copy | DragDropEffects.Move);
            }
        }
    }
}
