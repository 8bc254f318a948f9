/*
 * Top-level view model for the state dialog: a list of categories, one per named runtime instance,
 * and the selected category. Populate must run before SetSelected, because SetSelected searches
 * the categories it built. SetSelected parses a colon-separated target string to select a category
 * and then one of its properties. It copies the operator and value into that property entry.
 */
using System.Collections.ObjectModel;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.Model;
using Sympholight.ActionPad.EditorLibrary.ViewModel;

namespace Sympholight.ActionPad.Controls.StateViewModel
{
    public sealed class StateRootView : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StateRootView()
        {
            // The read-only wrapper views the same collection, so changes made by Populate show
            // through Categories.
            this._categories = new ObservableCollection<CategoryViewModel>();
            this._readonlyCategories = new ReadOnlyObservableCollection<CategoryViewModel>(_categories);
        }


        #endregion


        #region Fields

        /// <summary>
        /// カテゴリのリスト
        /// </summary>
        private readonly ObservableCollection<CategoryViewModel> _categories;


        /// <summary>
        /// 選択カテゴリ
        /// </summary>
        private CategoryViewModel _selectedCategory;

        /// <summary>
        /// カテゴリリストの読み取り専用バージョン
        /// </summary>
        private readonly ReadOnlyObservableCollection<CategoryViewModel> _readonlyCategories;

        #endregion


        #region Properties

        /// <summary>
        /// プロパティリスト
        /// </summary>
        public ReadOnlyObservableCollection<CategoryViewModel> Categories
        {
            get { return _readonlyCategories; }
        }

        /// <summary>
        /// 選択カテゴリ
        /// </summary>
        public CategoryViewModel SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                if (_selectedCategory != value)
                {
                    _selectedCategory = value;
                    OnPropertyChanged("SelectedCategory");
                }
            }
        }

        #endregion
        #region Methods
        public void Populate(RuntimeContent runtimeContent, DesignTimeContent designtimeContent)
        {
            // Clears existing categories first, so repeated calls do not pile up entries.
            _categories.Clear();
            foreach (var roc in runtimeContent.GetAllInstances())
            {
                var name = roc.GetPropertyValue(BaseContentClass.PropertyDisplayName);
                var id = roc.GetPropertyValue(BaseContentClass.PropertyIdentifier);

                // Instances that lack a display name or an identifier get no category.
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(id))
                {
                    _categories.Add(new CategoryViewModel(name, roc));
                }
                // Release runs on every enumerated instance, whether or not a category was created
                // for it.
                roc.Release();
            }
        }

        public bool SetSelected(string target, OperatorModes op, string value)
        {
            // Returns true once a category matches, even if no property in it matches.
            var ret = false;
            var oc = target.Split(':');
            // Needs at least five parts: part 3 is compared with the object's ID and part 4 with
            // the property identifier. Example: "a:b:c:12:Width" selects the category whose object
            // ID prints as 12, then its property "Width". A string with fewer parts returns false
            // and changes nothing.
            if(oc.Length > 4)
            {
                foreach (var c in this.Categories)
                {
                    // Once a category matches, the property lookup runs for that category only
                    // and the loop stops.
                    if (c.RuntimeObject.ID.ToString() == oc[3])
                    {
                        this.SelectedCategory = c;
                        ret = true;
                    }
                    if (ret)
                    {
                        RuntimeProperty p = null;
                        // If several properties share the identifier, the last one wins; if none
                        // does, p stays null and no property is selected.
                        foreach (var prp in c.RuntimeObject.Properties)
                        {
                            if (prp.Description.Identifier == oc[4])
                            {
                                p = prp;
                            }
                        }
                        if (SelectedCategory.SetSelected(p))
                        {
                            var pvm = SelectedCategory.SelectedProperty;
                            if (pvm != null)
                            {
                                pvm.SelectedOp = op;
                                // The value is assigned as the string taken from the target.
                                pvm.SelectedValue = value;
                            }
                        }
                        break;
                    }
                }
            }

            return ret;
        }

        #endregion
    }
}
