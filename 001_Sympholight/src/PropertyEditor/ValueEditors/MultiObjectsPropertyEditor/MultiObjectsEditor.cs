using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Torverex.Content.Model;

namespace Sympholight.PropertyEditor.ValueEditors.MultiObjectsPropertyEditor
{
    /// <summary>
    /// Edits several objects of one type at once: a type is picked, then the objects of that type in
    /// the content, whose shared properties the grid shows (one edit applies to all). The objects
    /// whose properties change are collected in <see cref="ChangedObjects"/>.
    /// </summary>
    public class MultiObjectsEditor : UserControl
    {
        private readonly ComboBox _types = new ComboBox { DisplayMemberPath = nameof(ContentObjectType.Name) };
        private readonly ListBox _objects = new ListBox { SelectionMode = SelectionMode.Extended };
        private DesignTimeContent _content;

        public MultiObjectsEditor()
        {
            PropGrid = new ContentObjectPropertyEditor();
            var panel = new DockPanel();
            var typeBox = new GroupBox { Header = Sympholight.Properties.Resources.MultiObjectsEditor_SelectType_Title, Content = _types };
            var objectsBox = new GroupBox { Header = Sympholight.Properties.Resources.MultiObjectsEditor_SelectObjects_Title, Content = _objects, MinWidth = 200 };
            DockPanel.SetDock(typeBox, Dock.Top);
            DockPanel.SetDock(objectsBox, Dock.Left);
            panel.Children.Add(typeBox);
            panel.Children.Add(objectsBox);
            panel.Children.Add(new GroupBox { Header = Sympholight.Properties.Resources.MultiObjectsEditor_Properties_Title, Content = PropGrid });
            Content = panel;

            _types.SelectionChanged += (s, e) => ShowObjectsOfSelectedType();
            _objects.SelectionChanged += (s, e) => PropGrid.Subjects = _objects.SelectedItems.Cast<ListBoxItem>().Select(item => item.Tag).ToList();
        }

        public ContentObjectPropertyEditor PropGrid { get; }

        /// <summary>
        /// The objects of the content whose properties were changed here since the last clear.
        /// </summary>
        public HashSet<DesignTimeContentObject> ChangedObjects { get; } = new HashSet<DesignTimeContentObject>();

        /// <summary>
        /// Offers the types of which <paramref name="content"/> holds objects; the grid rows come
        /// from <paramref name="factory"/>.
        /// </summary>
        public void Init(IEnumerable<ContentObjectType> types, DesignTimeContent content, SpecificTypeDataFactory factory)
        {
            _content = content;
            _content.PropertyChanged += OnContentPropertyChanged;
            PropGrid.RegisterFactory(factory);
            _types.ItemsSource = types.Where(type => content.Elements.Any(element => element.Type == type)).ToList();
        }

        /// <summary>
        /// Stops collecting changes of the content.
        /// </summary>
        public void Disconnect()
        {
            if (_content != null)
            {
                _content.PropertyChanged -= OnContentPropertyChanged;
            }
            PropGrid.Subjects = null;
        }

        private void ShowObjectsOfSelectedType()
        {
            _objects.Items.Clear();
            if (_types.SelectedItem is ContentObjectType type)
            {
                foreach (var element in _content.Elements.Where(element => element.Type == type))
                {
                    _objects.Items.Add(new ListBoxItem { Content = element.GetPropertyValue(BaseContentClass.PropertyDisplayName), Tag = element });
                }
            }
        }

        private void OnContentPropertyChanged(object sender, DesignTimePropertyEventArgs e)
        {
            ChangedObjects.Add(e.Property.OwnerObject);
        }
    }
}
