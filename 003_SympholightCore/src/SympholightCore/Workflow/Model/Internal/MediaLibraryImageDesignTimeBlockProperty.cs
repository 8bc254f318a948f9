using System.Diagnostics.CodeAnalysis;
using Torverex.Content.MediaLibrary;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using JetBrains.Annotations;

namespace SympholightCore.Workflow.Model.Internal;

/// <summary>
/// This one takes the non-generic BlockPropertyDescriptor, unlike the other wrappers, so the
/// descriptor is not typed to MediaLibraryImageItem.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class MediaLibraryImageDesignTimeBlockProperty : DesignTimeBlockProperty<MediaLibraryImageItem>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MediaLibraryImageDesignTimeBlockProperty"/> class.
    /// </summary>
    /// <param name="descriptor">The descriptor.</param>
    /// <param name="owner">The owner.</param>
    /// <param name="value">The value.</param>
    public MediaLibraryImageDesignTimeBlockProperty(BlockPropertyDescriptor descriptor, IDesignTimeBlock owner, MediaLibraryImageItem value) : 
        base(descriptor, owner, value)
    {
    }
} 
