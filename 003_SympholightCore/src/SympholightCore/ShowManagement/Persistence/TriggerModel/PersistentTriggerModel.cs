/*
 * Declares the trigger model's persisted form, which adds only a description to its base model.
 */
using System;

namespace SympholightCore.ShowManagement.Persistence.TriggerModel
{
    [Serializable()]
    public sealed class PersistentTriggerModel : PersistentModel
    {
        public override string ModelDescription => "Trigger Model";
    }
}
