/*
 * Modal dialog for picking a condition: a category (one runtime object), one of its published
 * properties, a comparison operator and a value. The combo boxes are chained: the category
 * selection sets the property box's data context, and the property selection feeds the operator
 * and value controls. Init must run before the dialog is shown, so that the categories exist and a
 * condition passed in can be preselected. Closing with OK or Remove sets DialogResult to true and
 * leaves the outcome in the Result properties; Remove clears them, so the caller stores an empty
 * condition.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Sympholight.ActionPad.Controls.StateViewModel
{
    /// <summary>
    /// StateDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class StateDialog : Window
    {

        #region Constructors

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StateDialog()
        {
            InitializeComponent();
            // The root view model is created before the category box is bound, and Init later
            // fills this same instance.
            _root = new StateRootView();
            this.CategoryComboBox.DataContext = _root;
        }

        #endregion


        #region Properties

        /// <summary>
        /// 選択されたプロパティオブジェクト
        /// </summary>
        private RuntimeProperty _resultRuntimeProperty;
        public RuntimeProperty ResultRuntimeProperty
        {
            get { return _resultRuntimeProperty; }
            private set { _resultRuntimeProperty = value; }
        }

        /// <summary>
        /// 比較オペレータ
        /// </summary>
        private OperatorModes _resultOp;
        public OperatorModes ResultOp
        {
            get { return _resultOp; }
            private set { _resultOp = value; }
        }

        /// <summary>
        /// 選択された値
        /// </summary>
        private Object _resultValue;
        public object ResultValue
        {
            get { return _resultValue; }
            private set { _resultValue = value; }
        }

        /// <summary>
        /// 表示用文字列
        /// </summary>
        private string _resultInfo;
        public string ResultInfo
        {
            get { return _resultInfo; }
            private set { _resultInfo = value; }
        }

        #endregion


        #region Methods
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="runtimeContent">Runtimeコンテンツ</param>
        /// <param name="designTimeContent">DesignTimeコンテンツ</param>
        public void Init(RuntimeContent runtimeContent, DesignTimeContent designTimeContent, StateActionObject defaultActionObject)
        {
            // Populate clears and rebuilds the categories, so calling Init again replaces the
            // earlier list.
            _root.Populate(runtimeContent, designTimeContent);
            if (defaultActionObject != null)
            {
                var so = defaultActionObject;
                // If the target string matches no category, nothing is preselected.
                _root.SetSelected(so.Target, so.Op, so.Value);
            }

        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// OKで閉じられたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOkButtonClick(object sender, RoutedEventArgs e)
        {
            var p = this.PropertyComboBox.SelectedItem as PropertyViewModel;
            var o = this.OpComboBox.SelectedItem as object;
            // Results are set only when both a property and an operator are selected; otherwise
            // they keep their earlier values, yet the dialog still closes with true.
            if ((p != null)&&(o != null))
            {
                ResultRuntimeProperty = p.RunTimeProperty;
                ResultOp = (OperatorModes)o;
                // The value is stored as its string form, whatever type it had.
                ResultValue = p.SelectedValue.ToString();
                // Example: property "Width", operator GtEq and value 10 give "Width/>=/10".
                ResultInfo = ResultRuntimeProperty.Description.DisplayName + "/" + GetOperatorSymbol(ResultOp) + "/" + ResultValue?.ToString();
            }
            DialogResult = true;
        }

        /// <summary>
        /// Cancelで閉じられたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// カテゴリの選択が変更されたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleCatComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing a category rebinds only the property box; the operator and value controls
            // follow when the property box selection changes.
            var c = CategoryComboBox.SelectedItem as CategoryViewModel;
            if (c != null)
            {
                this.PropertyComboBox.DataContext = c;
            }
        }

        /// <summary>
        /// プロパティの選択が変更されたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlePropComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var p = this.PropertyComboBox.SelectedItem as PropertyViewModel;
            // All three value controls share the selected property as their data context, so the
            // user's operator and value picks land on that PropertyViewModel.
            OpComboBox.DataContext = p;
            ValueComboBox.DataContext = p;
            ValueTextBox.DataContext = p;

            // With no property selected, the value inputs are disabled.
            if (p == null)
            {
                ValueTextBox.IsEnabled = false;
                ValueComboBox.IsEnabled = false;
                return;
            }

            ValueTextBox.IsEnabled = true;
            ValueComboBox.IsEnabled = true;

        }

        /// <summary>
        /// Maps each operator to its symbol for the display string; any other value gives an empty
        /// symbol.
        /// </summary>
        private string GetOperatorSymbol(OperatorModes rt)
        {
            string ret;
            switch (rt)
            {
                case OperatorModes.Eq:
                    ret = "==";
                    break;
                case OperatorModes.NEq:
                    ret = "!=";
                    break;
                case OperatorModes.St:
                    ret = "<";
                    break;
                case OperatorModes.Gt:
                    ret = ">";
                    break;
                case OperatorModes.StEq:
                    ret = "<=";
                    break;
                case OperatorModes.GtEq:
                    ret = ">=";
                    break;
                default:
                    ret = "";
                    break;
            }

            return ret;

        }



        private readonly StateRootView _root;

        /// <summary>
        /// Clears the selections and results but still closes with true, so the caller replaces the
        /// stored condition with an empty one.
        /// </summary>
        private void HandleRemoveButtonClick(object sender, RoutedEventArgs e)
        {
            this.CategoryComboBox.SelectedItem = null;
            this.PropertyComboBox.SelectedItem = null;
            this.OpComboBox.SelectedItem = null;
            ResultRuntimeProperty = null;
            // The operator is reset to Eq; the other results become null or empty.
            ResultOp = OperatorModes.Eq;
            ResultValue = null;
            ResultInfo = "";
            DialogResult = true;
        }
        #endregion
    }
}
