using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.Internal;

/// <summary>
/// Binds an int block property to a descriptor whose stored and shown types are both int.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class IntDesignTimeBlockProperty : DesignTimeBlockProperty<int>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="IntDesignTimeBlockProperty"/> class.
    /// </summary>
    /// <param name="descriptor">The descriptor.</param>
    /// <param name="owner">The owner.</param>
    /// <param name="value">The value.</param>
    public IntDesignTimeBlockProperty(BlockPropertyDescriptor<int, int> descriptor, IDesignTimeBlock owner, int value) : 
        base(descriptor, owner, value)
    {
    }
} 
