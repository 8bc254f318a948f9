/*
 * Describes a property holding a MediaLibraryImageItem, taking its data type from
 * A.MediaLibraryImageItemBlockProperty.DataType and passing every other constructor argument
 * unchanged to the value-type base descriptor.
 */
using Torverex.Content.MediaLibrary;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public sealed class MediaLibraryImageItemBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<MediaLibraryImageItem>
{
    public MediaLibraryImageItemBlockPropertyDescriptor(string identifier, string displayName, MediaLibraryImageItem value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, A.MediaLibraryImageItemBlockProperty.DataType, value, access, description, category, additionalDataTypes)
    {
    }
}
