/*
 * Routes script log messages to one of two log4net loggers: a true notify flag picks the notifier,
 * otherwise the logbook is used. Both loggers are assigned only through internal setters. Until a
 * target is assigned, or while it is null, messages meant for it are dropped silently.
 */
using System;
using log4net;
using log4net.Core;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
	public static class Logger
	{
		private static ILog _logbook;
		private static ILog _notifier;

		internal static ILog Logbook
		{
			set { _logbook = value; }
		}

		internal static ILog Notifier
		{
			set { _notifier = value; }
		}

		public static void Debug(String text, Boolean notify = false)
		{
			// Each message goes to exactly one logger; with notify true, a null notifier loses the
			// message instead of falling back to the logbook.
			if (notify)
			{
				if (_notifier != null) _notifier.Debug(text);
			}
			else
			{
				if (_logbook != null) _logbook.Debug(text);
			}
		}

		public static void Info(String text, Boolean notify = false)
		{
			if (notify)
			{
				if (_notifier != null) _notifier.Info(text);
			}
			else
			{
				if (_logbook != null) _logbook.Info(text);
			}
		}

		public static void Warn(String text, Boolean notify = false)
		{
			if (notify)
			{
				if (_notifier != null) _notifier.Warn(text);
			}
			else
			{
				if (_logbook != null) _logbook.Warn(text);
			}
		}

		public static void Error(String text, Boolean notify = false)
		{
			if (notify)
			{
				if (_notifier != null) _notifier.Error(text);
			}
			else
			{
				if (_logbook != null) _logbook.Error(text);
			}
		}

		public static void Fatal(String text, Boolean notify = false)
		{
			if (notify)
			{
				if (_notifier != null) _notifier.Fatal(text);
			}
			else
			{
				if (_logbook != null) _logbook.Fatal(text);
			}
		}
	}
}
