using System.IO;

namespace SympholightCore.Cooperation.DataSynchronization.Persistence
{
    /// <summary>
    /// Used to serialize a PersistentSynchronizationCommand for persistence.
    /// </summary>
    internal sealed class PersistentSynchronizationCommandSerializer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentSynchronizationCommandSerializer"/> class.
        /// </summary>
        public PersistentSynchronizationCommandSerializer() { }

        /// <summary>
        /// Reads a <see cref="PersistentSynchronizationModel"/> from XML.
        /// </summary>
        internal PersistentSynchronizationModel FromXml(Stream inputStream)
        {
                // Reads the model from the stream's current position. The stream is not rewound
                // here.
                return PersistentSynchronizationModel.FromXml(inputStream);
        }

        /// <summary>
        /// Writes a <see cref="PersistentSynchronizationModel"/> as XML.
        /// </summary>
        internal void ToXml(PersistentSynchronizationModel model, Stream outputStream)
        {
            // Writes from the stream's current position and leaves the stream positioned after the
            // XML.
            model.SaveToXml(outputStream);
        }
    }
}
