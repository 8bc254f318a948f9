using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.Views
{
    /// <summary>
    /// Represents the string value (the template) for the variable set name prefix on a <see cref="VariableSetFolderView"/>.
    /// </summary>
    internal sealed class VariableSetFolderNameTemplateView : DesignTimeBlockProperty<string>
    {
        /// <summary>
        /// The template's default value is supplied by the caller, and this type adds no check of
        /// its own.
        /// </summary>
        public VariableSetFolderNameTemplateView(BlockPropertyDescriptor<string, string> modelDescriptor, IDesignTimeBlock owningBlock, string defaultValue)
            : base(modelDescriptor, owningBlock, defaultValue)
        {
        }
    }
}
