using System.Diagnostics.CodeAnalysis;
using SympholightCore.Workflow.Model; using SympholightCore.Workflow.Model.Descriptors;
using JetBrains.Annotations;

namespace SympholightCore.Workflow.Model.Internal;

/// <summary>
/// Binds a long block property to a descriptor whose stored and shown types are both long.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class LongDesignTimeBlockProperty : DesignTimeBlockProperty<long>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LongDesignTimeBlockProperty" /> class.
    /// </summary>
    /// <param name="descriptor">The descriptor.</param>
    /// <param name="owner">The owner.</param>
    /// <param name="value">The value.</param>
	public LongDesignTimeBlockProperty(BlockPropertyDescriptor<long, long> descriptor, IDesignTimeBlock owner, long value) :
        base(descriptor, owner, value)
    {
    }
} 
