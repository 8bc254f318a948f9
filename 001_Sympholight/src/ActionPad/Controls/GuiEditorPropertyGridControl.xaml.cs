/*
 * Wraps a property grid that edits the selected action pad elements and opens the state dialog for
 * editing state conditions. Init must be called first: it creates the data factory that SetSubject
 * later updates and registers it with the grid. SetSubject passes either a single element or the
 * whole list to the grid, and labels a multi-selection with a count. The state button reads the
 * selected grid row, lets the user pick a property, operator and value in StateDialog, and writes
 * a new StateActionObject back into that row.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SympholightCore.ActionPad;
using Sympholight.Commands;
using Sympholight.PropertyEditor.ActionPad;
using Torverex.Content.Model;
using Torverex.Content;
using Sympholight.ActionPad.Controls.StateViewModel;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.Data;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using Torverex.Content.Model.Attributes;
using Torverex.Content.Model.Properties;
using Sympholight.PropertyEditor;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

namespace Sympholight.ActionPad.Controls
{
    /// <summary>
    /// GuiEditorPropertyGridControl.xaml の相互作用ロジック
    /// </summary>
    public partial class GuiEditorPropertyGridControl : UserControl
    {
        ActionPadDataFactory _factory;
        ActionPadLibrary _actionPad;
        #region Constractors

        public GuiEditorPropertyGridControl()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="actionPadLibrary"></param>
        /// <param name="undoRedoManager"></param>
        public void Init(ActionPadLibrary actionPadLibrary, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
        {
            // Only the first call has any effect; later calls with other arguments are ignored
            // because the factory already exists.
            if (_factory == null)
            {
                _actionPad = actionPadLibrary;
                _factory = new ActionPadDataFactory(actionPadLibrary, undoRedoManager, focus);
                this.PG.IsSortedGrid = false;
                this.PG.RegisterFactory(_factory);
                // The list factory is given the main factory and the same command manager.
                this.PG.RegisterFactory(new A.ActionPadListDataFactory(_factory, undoRedoManager));

                this.PG.ShowIdentifier = true;
            }
        }

        public void SetSubject(object obj, bool isTheme, bool isEditable)
        {
            // The argument must be a List<ActionPadElementItem> or null; any other type throws
            // here.
            var list = (List<ActionPadElementItem>)obj;
            if ((list != null) && (list.Count > 0))
            {
                var targetCount = list.Count;
                // Example: three elements give the group title followed by "(3)"; one element
                // gives an empty category.
                _factory.Category = targetCount > 1 ?
                                    Strings.GroupPropertyTitle +"("+ targetCount.ToString() + ")":"";
                _factory.SetMainSubject(isTheme);
                // A single element is passed directly rather than as a one-item list.
                if (targetCount == 1)
                {
                    this.PG.Subject = list[0];
                }
                else
                {
                    this.PG.Subject = list;
                }


            }
            // Runs even when the list is null or empty; in that case the grid keeps its previous
            // subject.
            this.PG.IsEnabled = isEditable;

        }

        /// <summary>
        /// 編集対象オブジェクトの解除
        /// </summary>
        public void Clear()
        {
            this.PG.SelectedObjects = null;
        }

        internal void RefreshGrid()
        {
            this.PG.Refresh(PropertyRefreshBehavior.ReconcileModifiedPropertyHierarchies);
        }

        private void HandleChangeStateConfigButtonClick(object sender, RoutedEventArgs e)
        {
            // The selected tree item is used only if it is a property data accessor. Its current
            // value prefills the dialog only when it is a StateActionObject.
            var data = (((TreeView)PG.PropGrid).SelectedItem as IPropertyDataAccessor);
            StateActionObject so = null;
            if (data != null)
            {
                so = (data.Value as StateActionObject);
            }

            var dialog = new StateViewModel.StateDialog();
            dialog.Init(_actionPad.RunTimeContent, _actionPad.DesignTimeContent, so);

            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // When the dialog was closed with its Remove button, ResultValue and
            // ResultRuntimeProperty are null. Every string below then stays empty, and the row
            // receives an empty StateActionObject.
            if (dialog.ShowDialog() == true)
            {
                var value = "";
                var type = "";
                if(dialog.ResultValue != null)
                {
                    value = dialog.ResultValue.ToString();
                }
                string dispString = "";
                if(dialog.ResultRuntimeProperty != null)
                {
                    // The type is the CLR type name of the chosen property's current value, for
                    // example "Boolean" for a bool value.
                    type = dialog.ResultRuntimeProperty.Value.GetType().Name;
                    var obj = dialog.ResultRuntimeProperty.OwnerObject;
                    // Example: a property "Width" on object 12 of a class displayed as "Button"
                    // gives "Button:12:Width".
                    dispString = obj.Type.ContentClass.DisplayName + ":" + obj.ID + ":" + dialog.ResultRuntimeProperty.Description.Identifier;
                }
                if (data != null)
                {
                    data.Value =
                        new StateActionObject(dispString, dialog.ResultOp, value, dialog.ResultInfo, type);
                }
            }
        }
    }
}
