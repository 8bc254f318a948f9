using System.Diagnostics.CodeAnalysis;
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using JetBrains.Annotations;

namespace SympholightCore.Workflow.Model.Internal;

/// <summary>
/// Binds an HdrIntensity block property to a descriptor whose stored and shown types are both
/// HdrIntensity.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class HdrIntensityDesignTimeBlockProperty : DesignTimeBlockProperty<HdrIntensity>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HdrIntensityDesignTimeBlockProperty" /> class.
    /// </summary>
    /// <param name="descriptor">The descriptor.</param>
    /// <param name="owner">The owner.</param>
    /// <param name="value">The value.</param>
    public HdrIntensityDesignTimeBlockProperty(BlockPropertyDescriptor<HdrIntensity,HdrIntensity> descriptor, IDesignTimeBlock owner, HdrIntensity value) : 
        base(descriptor, owner, value)
    {
    }
} 
