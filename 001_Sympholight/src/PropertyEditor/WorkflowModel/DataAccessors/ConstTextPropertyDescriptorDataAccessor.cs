/*
 * Property-grid accessor that presents a fixed string with caller-supplied display name, category,
 * description and read-only flag. The string passed as the target becomes the stored value, and
 * the grid reads and writes it through ValueInternal. The descriptor supplies only the value name.
 * Merging and initial expansion are both reported as off, and visibility is a plain flag that
 * starts true.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

namespace Sympholight.PropertyEditor.WorkflowModel.DataAccessors
{
    /// <summary>
    /// 表示一个具体的固定编辑文本。
    /// </summary>
    public class ConstTextPropertyDescriptorDataAccessor : PropertyDescriptorDataAccessor
    {
        /// <summary>
        /// Holds the edited text, seeded from the constructor's target string. The descriptor's own
        /// property value is never read or written by this class.
        /// </summary>
        private string _value = null;
        private readonly string _displayName;
        private bool visible;
        private readonly string _category;
        private readonly string _description;
        /// <summary>
        /// Captured from the descriptor once, at construction, and later reported as the value
        /// name.
        /// </summary>
        private readonly string _fakeName;
        private readonly bool _readOnly;

        /// <summary>
        /// 构造具体固定编辑文本
        /// </summary>
        /// <param name="target">此访问器的目标对象值。</param>
        /// <param name="property">与要访问的属性对应的 <see cref="T:System.ComponentModel.PropertyDescriptor" /> 对象。</param>
        /// <param name="displayName">显示名</param>
        /// <param name="category">类别</param>
        /// <param name="readOnly">是否为只读</param>
        /// <param name="description">介绍</param>
        public ConstTextPropertyDescriptorDataAccessor(string target, PropertyDescriptor property,string displayName, string category, bool readOnly, string description) : base(target, property)
        {
            _readOnly = readOnly;
            _category = category;
            _description = description;
            _displayName = displayName ;
            // The descriptor must be non-null here because its Name is read.
            _fakeName = property.Name;
            _value = target;
            // Nothing in this class changes visibility after construction, so it stays true unless
            // a caller sets it.
            IsVisible = true;
        }

        /// <summary>
        /// 获取此属性编辑器的显示名，该显示名显示在编辑器的可用名称列中。
        /// </summary>
        /// <value>
        /// 显示名称。
        /// </value>
        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        /// <summary>
        /// 是否需要显示
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }

        }

        /// <summary>
        /// 返回一个布尔值，该值指示属性是否应该在首次显示时展开，在这种情况下为 <c>true</c>。
        /// </summary>
        /// <returns>
        /// <c>Boolean</c>值，该值指示属性是否应该在首次显示时展开。
        /// </returns>
        public bool IsExpanded
        {
            get
            {
                // Constant false, so the grid shows this entry collapsed at first.
                return false;
            }
        }

        /// <summary>
        /// 获取此属性编辑器的类别，该类别显示在分类属性网格视图的编辑器中。
        /// </summary>
        /// <value>
        /// 编辑器的类别。
        /// </value>
        public override string Category
        {
            get
            {
                return _category;
            }
        }

        /// <summary>
        /// 获取一个布尔值，该布尔值指示与访问器关联的属性是否可以与选择中其他对象的相同属性相合并，在这种情况下为 <c>true</c>。
        /// </summary>
        /// <value>
        /// <c>Boolean</c>值，它指示该属性对相关访问器是否是可合并的。
        /// </value>
        public override bool IsMergable
        {
            get
            {
                // Returning false keeps the grid from merging this entry with the same property of
                // other selected objects.
                return false;
            }
        }

        /// <summary>
        /// 获取此属性编辑器的描述，该描述显示在属性面板和编辑器的描述列中。
        /// </summary>
        /// <value>
        /// 编辑器的描述。
        /// </value>
        public override string Description
        {
            get
            {
                return _description;
            }
        }

        /// <summary>
        /// 获取一个布尔值，该布尔值指示访问器关联的属性是否为只读。
        /// </summary>
        /// <value>
        /// 如果属性为只读。
        /// </value>
        public override bool IsReadOnly
        {
            get
            {
                return _readOnly;
            }
        }


        protected override string ValueNameInternal
        {
            get
            {
                // The value name is the descriptor's name, independent of the display name shown
                // to the user.
                return _fakeName;
            }
        }

        /// <summary>
        /// 获取或设置与此属性编辑器关联的实际属性值<see cref="T:System.Object" />。
        /// </summary>
        /// <value>
        /// 与属性编辑器关联的属性值。
        /// </value>
        /// <exception cref="T:System.ArgumentException">
        /// 尝试将值设置为编辑器未<see cref="P:ActiproSoftware.Windows.Controls.PropertyGrid.Primitives.PropertyDataAccessorBase.PropertyType" />定义的枚举值。
        /// </exception>
        /// <exception cref="T:System.FormatException">
        /// <paramref name="value" /> 不能转换为适当的类型，然后设置为属性编辑器的值。
        /// </exception>
        /// <exception cref="T:System.InvalidOperationException">
        /// 访问器实例引用的实际属性是只读的，或者指定的值不能转换为适当的类型。
        /// </exception>
        /// <exception cref="T:System.NotSupportedException">
        /// 该访问器引用了一个属性数组，并且选择为空。
        /// </exception>
        protected override object ValueInternal
        {
            get
            {
                return _value;
            }
            set
            {
                // A write is kept only when the new value is non-null, the current value is
                // non-null, and the two strings differ by content. For example, with "abc" stored,
                // setting "xyz" replaces it, while setting null or "abc" leaves it unchanged. If
                // the target was null, every write is ignored and the value stays null.
                if (value is not null && 
                    _value != null &&
                        (string)value != _value)
                {
                    _value = (string)value;
                }
            }
        }

    }
}
