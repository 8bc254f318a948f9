/*
 * Accessor for double-valued workflow block properties. All constructor arguments pass straight to
 * BlockPropertyDataAccessor. It changes only the write path: every incoming value is rounded to
 * three decimal places before it reaches the base setter, and reads pass through unchanged.
 */
using System;
using System.ComponentModel;
using Sympholight.Commands;
using SympholightCore.Workflow.Model;

namespace Sympholight.PropertyEditor.WorkflowModel.DataAccessors
{
    /// <summary>
    /// 表示一个double类型流程图特性的具体模式的数据访问器，使得属性对应的编辑器配置块的操作记录到撤销重做中。
    /// </summary>
    public class DoubleBlockPropertyDataAccessor : BlockPropertyDataAccessor
    {
        /// <summary>
        /// 构造 <see cref="DoubleBlockPropertyDataAccessor"/> 类的一个新实例，该实例传入属性编辑器所需的流程图特性及附加参数，并在每次编辑器编辑生效值时注入撤销重做命令中。
        /// </summary>
        /// <param name="targetProperty">流程图特性。</param>
        /// <param name="undoRedoManager">撤销重做管理器。</param>
        /// <param name="focus">编辑器编辑完成之后，发送给撤销重做管理器的回焦点委托。</param>
        /// <param name="valueDisplayName">编辑特性值的显示名称模式。</param>
        /// <param name="category">可选标签，该标签可将访问器同编辑器索引值绑定，以此跟踪具体哪些访问器描述了同一个流程图特性。编辑器可以使用该编辑器表示访问器的对象类别特性中。</param>
        /// <param name="converter">流程图特性值类型特殊转换器。</param>
        /// <param name="individualDisplayName">流程图特性显示名，如果不设置则使用流程图特性名称。</param>
        public DoubleBlockPropertyDataAccessor(IDesignTimeBlockProperty targetProperty, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, BlockPropertyDisplayNameMode valueDisplayName, string category = null, TypeConverter converter = null, string individualDisplayName = null)
            : base(targetProperty, undoRedoManager, focus, valueDisplayName, category, converter, individualDisplayName)
        {
            // 无须额外定义
        }

        protected override object ValueInternal
        {
            get
            {
                return base.ValueInternal;
            }
            set
            {
                // The value must be a boxed double, or the cast throws. Math.Round with digits
                // uses banker's rounding, so 1.23456 becomes 1.235, and the exact midpoint 2.0625
                // becomes 2.062 (even last digit) rather than 2.063.
                base.ValueInternal = Math.Round((double)value, 3);
            }
        }
    }
}
