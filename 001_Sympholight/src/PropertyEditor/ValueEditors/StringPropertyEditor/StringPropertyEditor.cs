using System;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;

namespace Sympholight.PropertyEditor.ValueEditors.StringPropertyEditor
{
    using PropertyEditor = ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor;

    /// <summary>
    /// 表示一个string类型的属性编辑器。
    /// </summary>
    public class StringPropertyEditor : PropertyEditor
    {
        //---------------------------------------------------
        //    构造函数
        //---------------------------------------------------
        /// <summary>
        /// 初始化<see cref="StringPropertyEditor" />的新实例。
        /// </summary>
        public StringPropertyEditor()
        {
            // Ties this editor to string-typed properties.
            PropertyType = typeof(string);
        }

        //---------------------------------------------------
        //    重载
        //---------------------------------------------------
        /// <summary>
        /// 获取控制编辑器值的可视树的数据模板。
        /// </summary>
        /// <value>
        /// 数据模板为<see cref="Object" />值呈现UI。
        /// </value>
        /// <exception cref="InvalidOperationException">尝试设置属性，同时<see cref="ValueTemplateKey" /> 为非Null值。</exception>
        /// <exception cref="ArgumentException">如果此属性编辑器的<see cref="PropertyType" />属性的类型与<paramref name="value" />中定义的属性类型不匹配。</exception>
        /// <remarks>
        /// 设置此属性是可选的，因为可视树可以继承（例如，在属性编辑器的应用程序资源中定义）而不是在属性编辑器实例本身上设置。
        /// </remarks>
        public override DataTemplate ValueTemplate
        {
            // Always null and the setter ignores input, so the visual tree always comes from
            // ValueTemplateKey.
            get { return null; }
            set { /* 不实现 */ }
        }

        /// <summary>
        /// 获取用于编辑器值的可视树的数据模板中的资源键。
        /// </summary>
        /// <value>
        /// 轮仓模板的资源键。
        /// </value>
        /// <exception cref="InvalidOperationException">尝试设置属性，同时 <see cref="ValueTemplate" />为非null值。</exception>
        /// <exception cref="ArgumentException">如果此属性编辑器的<see cref="PropertyEditor.PropertyType" />属性的类型与<paramref name="value" />中定义的属性类型不匹配。</exception>
        /// <remarks>
        /// 设置此属性是可选的，因为可视树可以继承（例如，在属性编辑器的应用程序资源中定义）而不是在属性编辑器实例本身上设置。
        /// </remarks>

        private static ComponentResourceKey _dataTemplateKey;
        /// <summary>
        /// Get-only: the template is always looked up by this key and cannot be replaced on an
        /// instance.
        /// </summary>
        public override object ValueTemplateKey
        {
            get 
            { 
                // Created lazily once and shared by all instances. The resource named
                // StringPropertyEditorTemplate must exist under this key in the theme resources,
                // or the editor has no visual tree.
                return _dataTemplateKey ?? 
                       (_dataTemplateKey = new ComponentResourceKey(typeof (StringPropertyEditor), "StringPropertyEditorTemplate"));
            }
           
        }

        /// <summary>
        /// 获取要应用的<see cref="DataTemplateSelector" />用于编辑器值的可视树。
        /// </summary>
        /// <value>
        /// 要用于编辑器值可视树的数据模板选择器。
        /// </value>
        /// <exception cref="InvalidOperationException">当试图设置属性时，<see cref="ValueTemplate" />和<see cref="ValueTemplateKey" />都不是空值。</exception>
        /// <remarks>
        /// 设置此属性是可选的属性网格默认将选择器设置为空引用。
        /// </remarks>
        public override DataTemplateSelector ValueTemplateSelector
        {
            // Always null and the setter ignores input, so a selector can never override the keyed
            // template.
            get { return null; }
            set { /* 不实现 */ }
        }
    }
}
