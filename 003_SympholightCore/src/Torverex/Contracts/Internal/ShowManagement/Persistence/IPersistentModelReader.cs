using System;

namespace Torverex.Contracts.Internal.ShowManagement.Persistence
{
    /// <summary>
    /// Loads an editable model from its persistent model.
    /// </summary>
    public interface IPersistentModelReader
    {
        Type GetEditableModelType();

        Type GetPersistentModelType();

        int GetPersistentModelVersion();

        /// <summary>
        /// Loads the editable model from <paramref name="persistentModel"/>.
        /// </summary>
        bool LoadFromPersistentModel(IPersistentModel persistentModel);

        /// <summary>
        /// Applies <paramref name="persistentModel"/> as a patch to the editable model.
        /// </summary>
        bool UpdateFromPersistentModel(IPersistentModel persistentModel);
    }
}
