/*
 * Property entry for enum-typed properties: it lists the enum's member names as choices and
 * restricts comparison to equal and not equal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace Sympholight.ActionPad.Controls.StateViewModel
{
    /// <summary>
    /// 列挙型プロパティを表すクラス
    /// </summary>
    public class EnumPropertyViewModel : PropertyViewModel
    {
        #region Fields

        /// <summary>
        /// 列挙子名のリスト
        /// </summary>
        private readonly List<string> _enums;

        #endregion

        #region Constructors
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">プロパティ名</param>
        /// <param name="runtimeproperty">プロパティのデータ</param>
        public EnumPropertyViewModel(string name, RuntimeProperty runtimeproperty)
            : base(name, runtimeproperty)
        {
            _enums = new List<string>();
            // The names come from the property's design-time value type via Type.GetEnumNames,
            // which orders them by underlying value rather than by declaration.
            string[] names = runtimeproperty.Description.Type.DesignTimeValueType.GetEnumNames();
            for (int i = 0; i < names.Length; i ++)
            {
                var name_ = names[i];
                _enums.Add(name_);
            }
            // Replaces the six default operators that the base constructor set up.
            _ops.Clear();
            _ops.Add(OperatorModes.Eq);
            _ops.Add(OperatorModes.NEq);
        }

        #endregion

        #region Properties
        /// <summary>
        /// 列挙子名のリスト
        /// </summary>
        public ReadOnlyCollection<string> EnumNames
        {
            // Each get returns a new read-only wrapper, but every wrapper views the same list.
            get { return _enums.AsReadOnly(); }
        }

        #endregion
    }
}
