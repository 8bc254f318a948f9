using System.Diagnostics.CodeAnalysis;
using SympholightCore.Workflow.Model; using SympholightCore.Workflow.Model.Descriptors;
using JetBrains.Annotations;

namespace SympholightCore.Workflow.Model.Internal;

/// <summary>
/// Binds an int-array block property. The array is handed to the base as given, by reference.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class IntArrayDesignTimeBlockProperty : DesignTimeBlockProperty<int[]>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="IntArrayDesignTimeBlockProperty" /> class.
    /// </summary>
    /// <param name="descriptor">The descriptor.</param>
    /// <param name="owner">The owner.</param>
    /// <param name="value">The value.</param>
    public IntArrayDesignTimeBlockProperty(BlockPropertyDescriptor<int[], int[]> descriptor, IDesignTimeBlock owner, int[] value) :
        base(descriptor, owner, value)
    {
    }
} 
