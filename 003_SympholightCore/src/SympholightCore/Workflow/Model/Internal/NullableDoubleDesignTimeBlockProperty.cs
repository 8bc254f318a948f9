using System.Diagnostics.CodeAnalysis;
using SympholightCore.Workflow.Model; using SympholightCore.Workflow.Model.Descriptors;
using JetBrains.Annotations;

namespace SympholightCore.Workflow.Model.Internal;

/// <summary>
/// Binds a double? block property. A null value is allowed and is passed through to the base.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class NullableDoubleDesignTimeBlockProperty : DesignTimeBlockProperty<double?>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NullableDoubleDesignTimeBlockProperty" /> class.
    /// </summary>
    /// <param name="descriptor">The descriptor.</param>
    /// <param name="owner">The owner.</param>
    /// <param name="value">The value.</param>
    public NullableDoubleDesignTimeBlockProperty(BlockPropertyDescriptor<double?, double?> descriptor, IDesignTimeBlock owner, double? value) :
        base(descriptor, owner, value)
    {
    }
} 
