using System.Collections.Generic;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.DistributedData
{
	/// <summary>
	/// The distributed repositories of this instance. While disabled, the instance takes no part
	/// in the exchange of distributed data.
	/// </summary>
	[SingletonService(typeof(InstanceRepositoryPool))]
	public sealed class InstanceRepositoryPool
	{
		private readonly List<DistributedRepository> _repositories = new List<DistributedRepository>();

		public bool IsEnabled { get; set; }

		public IReadOnlyList<DistributedRepository> Repositories
		{
			get
			{
				lock (_repositories)
				{
					return _repositories.ToArray();
				}
			}
		}

		internal void Add(DistributedRepository repository)
		{
			lock (_repositories)
			{
				_repositories.Add(repository);
			}
		}
	}
}
