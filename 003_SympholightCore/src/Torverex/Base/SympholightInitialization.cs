using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net.Core;
using log4net.Repository;
using log4net.Repository.Hierarchy;

namespace Torverex.Base
{
    /// <summary>
    /// The first step of a start, before anything logs: the program's loggers name many
    /// repositories (LogManager.GetLogger(repository, name)); all of them are made one hierarchy,
    /// so that one configuration covers every logger. Repositories created by name stay apart.
    /// </summary>
    public static class SympholightInitialization
    {
        public static void Initialize()
        {
            if (!(LoggerManager.RepositorySelector is SharedRepositorySelector))
            {
                LoggerManager.RepositorySelector = new SharedRepositorySelector();
            }
        }

        private sealed class SharedRepositorySelector : IRepositorySelector
        {
            private readonly Hierarchy shared = new Hierarchy { Name = "Sympholight" };
            private readonly Dictionary<string, ILoggerRepository> created = new Dictionary<string, ILoggerRepository>();

            public event LoggerRepositoryCreationEventHandler LoggerRepositoryCreatedEvent;

            public ILoggerRepository GetRepository(Assembly assembly)
            {
                return this.shared;
            }

            public ILoggerRepository GetRepository(string repositoryName)
            {
                lock (this.created)
                {
                    return this.created.TryGetValue(repositoryName, out var repository) ? repository : this.shared;
                }
            }

            public ILoggerRepository CreateRepository(Assembly assembly, Type repositoryType)
            {
                return this.shared;
            }

            public ILoggerRepository CreateRepository(string repositoryName, Type repositoryType)
            {
                lock (this.created)
                {
                    if (this.created.ContainsKey(repositoryName))
                    {
                        throw new LogException("Repository [" + repositoryName + "] is already defined.");
                    }

                    var repository = (ILoggerRepository)Activator.CreateInstance(repositoryType ?? typeof(Hierarchy));
                    repository.Name = repositoryName;
                    this.created.Add(repositoryName, repository);
                    LoggerRepositoryCreatedEvent?.Invoke(this, new LoggerRepositoryCreationEventArgs(repository));
                    return repository;
                }
            }

            public bool ExistsRepository(string repositoryName)
            {
                lock (this.created)
                {
                    return repositoryName == this.shared.Name || this.created.ContainsKey(repositoryName);
                }
            }

            public ILoggerRepository[] GetAllRepositories()
            {
                lock (this.created)
                {
                    return new[] { (ILoggerRepository)this.shared }.Concat(this.created.Values).ToArray();
                }
            }
        }
    }
}
