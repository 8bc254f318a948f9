using System;
using System.IO;
using Torverex.Contracts.Internal;
using Torverex.Contracts.UserAccess;

namespace SympholightCore.UserAccess
{
	/// <summary>
	/// The folders of the user storage: one folder per location, named after it, in the
	/// configured user storage directory.
	/// </summary>
	public sealed class UserStorage : IUserStorage
	{
		private readonly ISympholightConfigurationInternal m_configuration;

		public UserStorage(ISympholightConfigurationInternal configuration)
		{
			m_configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
		}

		public string GetPath(UserLocation location)
		{
			var path = Path.Combine(m_configuration.UserStorageDirectory, location.ToString());
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
