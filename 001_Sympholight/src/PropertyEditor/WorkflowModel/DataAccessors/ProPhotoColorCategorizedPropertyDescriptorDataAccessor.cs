using System;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Sympholight.Common.Utils;
using Torverex.Scripting.Compatibility;
using System.ComponentModel;
using System.Windows.Media;

namespace Sympholight.PropertyEditor.WorkflowModel.DataAccessors
{
    /// <summary>
    /// 表示一个ProPhotoColor分类属性描述的数据访问器
    /// </summary>
    public class ProPhotoColorCategorizedPropertyDescriptorDataAccessor : CategorizedPropertyDescriptorDataAccessor
    {
        /// <summary>
        /// 初始化类的新实例。
        /// </summary>
        /// <param name="target">此访问器的目标对象值。</param>
        /// <param name="propertyName">
        /// 与要访问的属性对应的 <see cref="PropertyDescriptor" />。
        /// </param>
        /// <param name="category">
        /// <paramref name="target" /> 允许的属性类别的名称。
        /// </param>
        public ProPhotoColorCategorizedPropertyDescriptorDataAccessor(object target, string propertyName, string category)
          : base(target, propertyName, category)
        {
            // 无须额外定义
        }

        /// <summary>
        /// 获取代表与此访问器关联的属性编辑器的 <see cref="Type" /> 值，如果该属性为只读，则获取 <c>null</c>。
        /// </summary>
        /// <value>
        /// 与此访问器关联的属性编辑器值的类型；<c>null</c>，如果属性为只读。
        /// </value>
        public override Type ValueType
        {
            // Reports Color even though the stored property holds a ProPhotoColor, so the grid
            // picks a colour editor and the Value conversions below bridge the two types.
            get { return typeof(Color); }
        }

        /// <summary>
        /// 获取或设置与此属性编辑器关联的实际属性值 <see cref="Object" />。
        /// </summary>
        /// <value>
        /// 与属性编辑器关联的属性值。
        /// </value>
        /// <exception cref="ArgumentException">
        /// 尝试将值设置为编辑器未<see cref="PropertyDataAccessorBase.PropertyType" />定义的枚举值。
        /// </exception>
        /// <exception cref="FormatException">
        /// <paramref name="value" /> 不能转换为适当的类型，然后设置为属性编辑器的值。
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// 访问器实例引用的实际属性是只读的，或者指定的值不能转换为适当的类型。
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// 该访问器引用了一个属性数组，并且选择为空。
        /// </exception>
        public override object Value
        {
            get
            {
                // The stored value is read straight from the descriptor and must be a
                // ProPhotoColor or null; any other type throws on the cast below.
                var val = PropertyDescriptor.GetValue(Target); //保留原始值
                if (val != null)
                {
                    return ProPhotoHelper.ToColor((ProPhotoColor)val); //获取值并转换
                }
                // Null is returned unchanged so the editor can show an empty value.
                return null;
            }
            set
            {
                // A null from the editor is written as black rather than null, so clearing the
                // field never stores null.
                ProPhotoColor proPhotoColor = ProPhotoColors.Black;

                if (value != null)
                {
                    proPhotoColor = ProPhotoHelper.FromColor((Color)value); //转换
                }

                // The write goes through the descriptor, so the target's own property setter runs.
                PropertyDescriptor.SetValue(this.Target, proPhotoColor); //设置
            }
        }
        //===================================================================
        //    End of Public Methods
        //=================================================================== 
    }
}
