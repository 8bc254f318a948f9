namespace SympholightCore.ShowManagement.Persistence
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Describes an updater for show files to upgrade them from one version to another.
    /// </summary>
    public interface IShowFileUpdater
    {
        /// <summary>
        /// Gets all show file versions that are supported by this updater.
        /// </summary>
        /// <returns>A read-only collection of show file versions that are supported.</returns>
        ReadOnlyCollection<int> GetSupportedPreviousVersions();

        /// <summary>
        /// Updates the <paramref name="previousShowFile"/> to the next show file version.
        /// The <paramref name="previousShowFile"/> should not be changed. 
        /// Instead a changed copy must be provided as updated <see cref="PersistentShowFile"/>.
        /// </summary>
        /// <param name="previousShowFile">The show file to update.</param>
        /// <returns>The updated show file.</returns>
        PersistentShowFile UpdateShowFile(PersistentShowFile previousShowFile);
    }
}
