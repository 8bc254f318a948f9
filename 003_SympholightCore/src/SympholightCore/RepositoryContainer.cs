namespace SympholightCore {
    using System;
    using System.Collections.Generic;
    using Torverex.Contracts.Internal.KeyValueStore;

    /// <summary>
    ///     The Repository provides container for data store repositories.
    ///     The container provides the functionality to report on all local data.
    /// </summary>
    public sealed class RepositoryContainer : IRepositoryContainer {
        readonly IStoredRepositoryAccessor m_StoredRepositoryAccessor;
        readonly IList<IStoredRepository> m_StoredRepositories;

        /// <summary>
        ///     Creates a new instance of the RepositoryContainer
        /// </summary>
        /// <param name="storedRepositoryAccessor">provides the interface for accessing the stored repository.</param>
        /// <param name="repositories">provides the enumerable for stored repositories.</param>
        /// <exception cref="ArgumentNullException">
        ///     if the parameters for storedRepositoryAccessor or repositories passed in are
        ///     null.
        /// </exception>
        public RepositoryContainer(IStoredRepositoryAccessor storedRepositoryAccessor,
            IEnumerable<IStoredRepository> repositories) {
            if (storedRepositoryAccessor == null) {
                throw new ArgumentNullException("storedRepositoryAccessor");
            }

            if (repositories == null) {
                throw new ArgumentNullException("repositories");
            }

            this.m_StoredRepositoryAccessor = storedRepositoryAccessor;
            // The sequence is copied once into a private list. A lazy sequence is evaluated only
            // here, and later changes to the source do not affect reporting.
            this.m_StoredRepositories = new List<IStoredRepository>(repositories);
        }

        /// <summary>
        ///     loops through all available repositories looking for local data to report on.
        /// </summary>
        public void ReportAllRepositories() {
            // Repositories report in the order they were supplied, all through the same accessor.
            // An exception from one stops the rest from reporting.
            foreach (IStoredRepository repo in this.m_StoredRepositories) {
                repo.ReportAll(this.m_StoredRepositoryAccessor);
            }
        }
    }
}
