using System;

namespace Torverex.Contracts.Internal.ShowManagement.Persistence
{
    /// <summary>
    /// Saves an editable model to its persistent model.
    /// </summary>
    public interface IPersistentModelWriter
    {
        Type GetEditableModelType();

        Type GetPersistentModelType();

        int GetPersistentModelVersion();

        IPersistentModel SaveToPersistentModel();
    }
}
