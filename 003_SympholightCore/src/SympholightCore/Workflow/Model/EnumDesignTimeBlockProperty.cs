using System;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Design-time block property holding a member of an enumeration.
    /// </summary>
    internal sealed class EnumDesignTimeBlockProperty<T> : DesignTimeBlockProperty<T> where T : struct, IConvertible
    {
        public EnumDesignTimeBlockProperty(EnumBlockPropertyDescriptor<T> descriptor, IDesignTimeBlock owner, T initialValue)
            : base(descriptor, owner, initialValue)
        {
        }
    }
}
