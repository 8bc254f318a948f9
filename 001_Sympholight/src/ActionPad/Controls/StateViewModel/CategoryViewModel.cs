/*
 * One category of the state dialog, backed by a single runtime content object. The constructor
 * lists only properties that carry the published attribute and wraps each in the view model that
 * fits its type. SelectedProperty holds the current pick and raises a change event. SetSelected
 * finds the entry for a given runtime property, so a saved condition can be restored.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.Model;
using Sympholight.ActionPad.EditorLibrary.ViewModel;
using Torverex.Content.Model.Attributes;

namespace Sympholight.ActionPad.Controls.StateViewModel
{
    /// <summary>
    /// 検索状態ダイアログのプロパティリストのカテゴリを表すクラス
    /// </summary>
    public class CategoryViewModel : StateViewModelBase
    {

        #region Fields

        private PropertyViewModel _selectedProperty;

        /// <summary>
        /// カテゴリに属するプロパティリスト
        /// </summary>
        private readonly ReadOnlyObservableCollection<PropertyViewModel> _properties;

        /// <summary>
        /// コンテンツオブジェクトのランタイムオブジェクト
        /// </summary>
        private readonly RuntimeContentObject _runtimeObject;
        #endregion


        #region Constructors
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">カテゴリ名称</param>
        /// <param name="runtimeObject">カテゴリが持つプロパティオブジェクトのリスト</param>
        public CategoryViewModel(string name, RuntimeContentObject runtimeObject)
            : base(name)
        {
            this._runtimeObject = runtimeObject;

            // The read-only wrapper is a live view over this list, so items added afterwards still
            // appear in Properties.
            var list = new ObservableCollection<PropertyViewModel>();
            this._properties = new ReadOnlyObservableCollection<PropertyViewModel>(list);
            foreach (var prp in RuntimeObject.Properties)
            {
                // Unpublished properties are left out, so SetSelected cannot select them.
                if (prp.Description.HasAttribute(ContentObjectPropertyPublishedAttribute.AttributeID))
                {
                    list.Add(CreatePropertyVM(prp));
                }
            }
        }

        /// <summary>
        /// The enum check comes first, so an enum type never falls through to the bool or general
        /// view model. Every type other than enum and bool gets the full six operators.
        /// </summary>
        private PropertyViewModel CreatePropertyVM(RuntimeProperty prp)
        {
            var name = prp.Description.DisplayName;
            if (prp.Description.Type is IEnumPropertyTypeBase)
            {
                return new EnumPropertyViewModel(name, prp);
            }
            else if (prp.Description.Type == BoolProperty.Type)
            {
                return new BoolPropertyViewModel(name, prp);
            }
            else
            {
                return new PropertyViewModel(name, prp);
            }
        }
        #endregion


        #region Properties
        /// <summary>
        /// プロパティリスト
        /// </summary>
        public ReadOnlyObservableCollection<PropertyViewModel> Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// コンテンツオブジェクト
        /// </summary>
        public RuntimeContentObject RuntimeObject
        {
            get { return _runtimeObject; }
        }

        public PropertyViewModel SelectedProperty
        {
            get { return _selectedProperty; }
            set
            {
                // Raises a change event only when a different entry is assigned.
                if (_selectedProperty != value)
                {
                    _selectedProperty = value;
                    OnPropertyChanged("SelectedProperty");
                }
            }
        }

        /// <summary>
        /// 選択状態を変更
        /// </summary>
        /// <param name="property">選択するプロパティ</param>
        /// <returns>選択できたか(Boolean型)</returns>
        public bool SetSelected(RuntimeProperty property)
        {
            // Compares each entry's runtime property with == and does not stop early, so if
            // several entries match, the last one stays selected. With no match, the current
            // selection is left unchanged and false is returned.
            var ret = false;

            foreach (var pvm in this.Properties)
            {
                if (pvm.RunTimeProperty == property)
                {
                    this.SelectedProperty = pvm;
                    ret = true;
                }
            }

            return ret;
        }
        #endregion
    }
}
