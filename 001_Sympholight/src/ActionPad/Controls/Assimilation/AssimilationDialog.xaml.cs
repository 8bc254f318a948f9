/*
 * Shows a modal checkbox tree built from the settings object and, on OK, writes each leaf's check
 * state back to it. The constructor stores the settings before CreateInfo runs, because CreateInfo
 * reads them through the Settings property. The tree has three levels: a single root, one node per
 * group key, and one leaf per entry in that group. The OK handler relies on that exact shape: it
 * takes element 0 of the DataContext list as the root and reads only the grandchildren.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Sympholight.ActionPad.EditorLibrary.ViewModel;

namespace Sympholight.ActionPad.Controls.Assimilation
{
    /// <summary>
    /// ControlAssimilationDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class AssimilationDialog : Window
    {
        #region Constructors
        
        private readonly AssimilationSettings _settings;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="settings"></param>
        public AssimilationDialog(AssimilationSettings settings)
        {
            InitializeComponent();
            this._settings = settings;
            // The data context is a one-element list, so the tree shows a single root node.
            _tree.DataContext = CreateInfo();
        }

        public AssimilationSettings Settings
        {
            get { return _settings; }
        }

        #endregion


        #region Methods
        /// <summary>
        /// Builds the tree from a map of group name to (item name → checked). Root and group nodes
        /// start with a null check state, and only leaves carry a value. Example: {"一般": {"A":
        /// true}} gives root → "一般" → "A" (true).
        /// </summary>
        private List<AssimilationViewModel> CreateInfo()
        {
            var root = new AssimilationViewModel("すべて", null);
            var settings = Settings.CreateSettings();
            foreach (var groupName in settings.Keys)
            {
                var g = new AssimilationViewModel(groupName, null);
                Dictionary<string, bool> info;
                if (settings.TryGetValue(groupName, out info))
                {
                    foreach (var setting in info)
                    {
                        g.Children.Add(new AssimilationViewModel(setting.Key, setting.Value));
                    }
                }
                root.Children.Add(g);
            }
            // Sets the Parent links for the groups and their items, so it has to run after all
            // children are added.
            root.Initialize();
            return new List<AssimilationViewModel> { root };
        }
        #endregion

        #region EventHandling

        /// <summary>
        /// OKボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOkButtonClick(object sender, RoutedEventArgs e)
        {
            // Only leaves are written back; the root and group states are not stored.
            foreach (var group in ((List<AssimilationViewModel>)_tree.DataContext)[0].Children)
            {
                foreach (var item in group.Children)
                {
                    Settings.SetResult(item.Name, item.IsChecked.Value);
                }
            }
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            DialogResult = true;
        }

        /// <summary>
        /// キャンセルボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleCancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Cancel skips SetResult, so this dialog leaves the settings object unchanged.
            DialogResult = false;
        }
        #endregion
    }
}
