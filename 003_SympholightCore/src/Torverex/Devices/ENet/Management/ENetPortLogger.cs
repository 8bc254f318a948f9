using System;
using log4net;
using Microsoft.Extensions.Logging;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// Hands the log output of the UDP ports to the program's log.
	/// </summary>
	internal sealed class ENetPortLogger : ILogger
	{
		private readonly ILog _log;

		public ENetPortLogger(ILog log)
		{
			_log = log;
		}

		public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
		{
			var message = formatter(state, exception);
			switch (logLevel)
			{
				case LogLevel.Critical:
				case LogLevel.Error:
					_log.Error(message, exception);
					break;
				case LogLevel.Warning:
					_log.Warn(message, exception);
					break;
				case LogLevel.Information:
					_log.Info(message, exception);
					break;
				default:
					_log.Debug(message, exception);
					break;
			}
		}

		public bool IsEnabled(LogLevel logLevel)
		{
			return logLevel != LogLevel.None;
		}

		public IDisposable BeginScope<TState>(TState state)
		{
			return null;
		}
	}
}
