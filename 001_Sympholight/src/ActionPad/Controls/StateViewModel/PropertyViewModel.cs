/*
 * One selectable property in the state dialog, holding the runtime property, the operators offered
 * for it, and the operator and value the user picked. The base constructor fills in all six
 * comparison operators. The enum and bool subclasses clear and refill the protected list in their
 * own constructors, which run after this one. SelectedValue starts as the property's current
 * value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.Model;
using Sympholight.ActionPad.EditorLibrary.ViewModel;

namespace Sympholight.ActionPad.Controls.StateViewModel
{
    /// <summary>
    /// 検索状態ダイアログでのプロパティを表すクラス
    /// </summary>
    public class PropertyViewModel : StateViewModelBase
    {
        #region Fields

        /// <summary>
        /// 選択可能なオペレーションのリスト
        /// </summary>
        protected List<OperatorModes> _ops;

        /// <summary>
        /// 現在選択している比較オペレーション
        /// </summary>
        private OperatorModes _selectedOp;

        /// <summary>
        /// 選択された値
        /// </summary>
        private object _selectedValue;

        /// <summary>
        /// プロパティのランタイムオブジェクト
        /// </summary>
        private readonly RuntimeProperty _runtimeProperty;
        #endregion

        #region Constructors
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">プロパティ名</param>
        /// <param name="runtimeproperty">プロパティのデータ</param>
        public PropertyViewModel(string name, RuntimeProperty runtimeproperty)
            : base(name)
        {
            // The order here is the order in which the operators are listed.
            _ops = new List<OperatorModes>
            {
                OperatorModes.Eq,
                OperatorModes.NEq,
                OperatorModes.St,
                OperatorModes.Gt,
                OperatorModes.StEq,
                OperatorModes.GtEq,
            };

            _runtimeProperty = runtimeproperty;
            // Goes through the setter, so a change event is raised during construction.
            SelectedValue = RunTimeProperty.Value;
        }
        #endregion

        #region Properties
        /// <summary>
        /// 選択可能なオペレーションのリスト
        /// </summary>
        public ReadOnlyCollection<OperatorModes> Ops
        {
            get { return _ops.AsReadOnly(); }
        }

        /// <summary>
        /// 現在選択している値
        /// </summary>
        public object SelectedValue
        {
            get { return _selectedValue; }
            set
            {
                // The != on object compares references. A boxed value equal to the current one but
                // boxed separately therefore still counts as a change and raises the event.
                if (_selectedValue != value)
                {
                    _selectedValue = value;
                    OnPropertyChanged("SelectedValue");
                }
            }
        }

        /// <summary>
        /// 選択されているオペレーション
        /// </summary>
        public OperatorModes SelectedOp
        {
            // Until it is assigned, this holds the enum's default value, because the constructor
            // does not set it.
            get { return _selectedOp; }
            set
            {
                if (_selectedOp != value)
                {
                    _selectedOp = value;
                    OnPropertyChanged("SelectedOp");
                }
            }
        }

        public RuntimeProperty RunTimeProperty
        {
            get { return _runtimeProperty; }
        }
        #endregion
    }
}
