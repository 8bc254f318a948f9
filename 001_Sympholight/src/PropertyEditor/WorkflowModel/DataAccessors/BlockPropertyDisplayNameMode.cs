/*
 * Selects the source that a block property's displayed name is taken from.
 */
namespace Sympholight.PropertyEditor.WorkflowModel.DataAccessors
{
    public enum BlockPropertyDisplayNameMode
    {
        NameIsValue,

        NameIsPropertyDisplayName,

        NameIsPropertyDescriptorDisplayName,

        NameIsIndividual,
    }
}
