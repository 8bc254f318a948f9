using System;
using System.Security.Cryptography;
using System.Text;
using Torverex.Contracts.Internal;

namespace SympholightCore.AppConfiguration
{
	/// <summary>
	/// Checks the logins of the web interfaces against the configured user. Passwords are kept
	/// as the Base64 form of their SHA-256 hash (of the UTF-8 text).
	/// </summary>
	public sealed class UserAuthorization : IUserAuthorization
	{
		private readonly ISympholightConfigurationInternal m_configuration;

		public UserAuthorization(ISympholightConfigurationInternal configuration)
		{
			m_configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
		}

		public byte[] GetPasswordHash(string password)
		{
			using (var sha = SHA256.Create())
			{
				return sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty));
			}
		}

		public byte[] GeneratePasswordHash()
		{
			var password = new byte[32];
			using (var random = RandomNumberGenerator.Create())
			{
				random.GetBytes(password);
			}

			return GetPasswordHash(Convert.ToBase64String(password));
		}

		public string CalculatePasswordHash(string password)
		{
			return Convert.ToBase64String(GetPasswordHash(password));
		}

		public bool VerifyCredentials(string username, string passwordHash)
		{
			return string.Equals(username, m_configuration.Username, StringComparison.Ordinal)
				&& string.Equals(passwordHash, m_configuration.Password, StringComparison.Ordinal);
		}
	}
}
