using System.Diagnostics.CodeAnalysis;
using SympholightCore.Workflow.Model; using SympholightCore.Workflow.Model.Descriptors;
using JetBrains.Annotations;

namespace SympholightCore.Workflow.Model.Internal;

/// <summary>
/// Binds a float block property to a descriptor whose stored and shown types are both float.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class FloatDesignTimeBlockProperty : DesignTimeBlockProperty<float>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FloatDesignTimeBlockProperty" /> class.
    /// </summary>
    /// <param name="descriptor">The descriptor.</param>
    /// <param name="owner">The owner.</param>
    /// <param name="value">The value.</param>
	public FloatDesignTimeBlockProperty(BlockPropertyDescriptor<float, float> descriptor, IDesignTimeBlock owner, float value) :
        base(descriptor, owner, value)
    {
    }
} 
