/*
 * Describes a MediaLibraryImageItem property exactly as
 * MediaLibraryImageItemBlockPropertyDescriptor does, with the same base, the same data type from
 * A.MediaLibraryImageItemBlockProperty.DataType and the same constructor arguments.
 */
using Torverex.Content.MediaLibrary;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public sealed class MediaLibraryImageItemPropertyDescriptor : ValueTypeBlockPropertyDescriptor<MediaLibraryImageItem>
{
    public MediaLibraryImageItemPropertyDescriptor(string identifier, string displayName, MediaLibraryImageItem value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, A.MediaLibraryImageItemBlockProperty.DataType, value, access, description, category, additionalDataTypes)
    {
    }
}
