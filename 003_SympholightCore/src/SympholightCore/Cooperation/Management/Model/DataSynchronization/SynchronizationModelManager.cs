using System.IO;
using SympholightCore.Cooperation.DataSynchronization.Persistence;

namespace SympholightCore.Cooperation.Management.Model.DataSynchronization
{
    /// <summary>
    /// Reads and writes the synchronization model that the data synchronization sends between
    /// instances; the data management holds one.
    /// </summary>
    internal sealed class SynchronizationModelManager
    {
        private readonly PersistentSynchronizationCommandSerializer serializer = new PersistentSynchronizationCommandSerializer();

        /// <summary>
        /// Writes the model as XML from the stream's current position.
        /// </summary>
        internal void SerializePersistentSynchronizationModel(PersistentSynchronizationModel model, Stream stream)
        {
            serializer.ToXml(model, stream);
        }

        internal void ToXml(PersistentSynchronizationModel model, Stream stream)
        {
            serializer.ToXml(model, stream);
        }

        internal PersistentSynchronizationModel FromXml(Stream stream)
        {
            return serializer.FromXml(stream);
        }
    }
}
