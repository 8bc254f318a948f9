/*
 * Gathers property keys and their descriptions in one process-wide dictionary and writes them out
 * to two text files. AddProperty and PrintDict take the same lock, so an addition cannot
 * interleave with a dump. PrintDict writes the keys to one file and the descriptions to the other
 * in the same enumeration order. It then clears the dictionary so the next dump starts empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Torverex.Contracts;
using Microsoft.Win32;


namespace Sympholight.ShowManagement.UI.ConfigurationEditing
{
	
	public static class PropertyCollector {
		static object _lock = new object();
		private static readonly Dictionary<string, string> _propertyDescitptions = new Dictionary<string, string>();
		public static Dictionary<string, string> PropertyDescitptions {
			get { return _propertyDescitptions; }
		}

		public static void PrintDict() {
			Monitor.Enter(_lock);
			try {
				// Relative path, so the file lands in the current working directory; an existing
				// file is overwritten.
				using (var stream = new StreamWriter(@"PropertyDescriptions.txt")) {
					foreach (var pair in _propertyDescitptions) {
						// Carriage returns, line feeds and tabs are removed so each entry takes
						// exactly one line, keeping line n of both files the same entry.
						var key = Regex.Replace(pair.Key, @"(\r\n?|\n|\t)", "");
						stream.WriteLine(key);
					}
				}
				using (var stream = new StreamWriter(@"PropertyDescriptions_desc.txt")) {
					foreach (var pair in _propertyDescitptions) {
						if (pair.Value != null) {
							var key = Regex.Replace(pair.Value, @"(\r\n?|\n|\t)", "");
							stream.WriteLine(key);
						}
						else {
							// A null description still writes an empty line so the two files stay
							// aligned.
							stream.WriteLine("");

						}
					}
				}
				_propertyDescitptions.Clear();
			}
			finally {
				Monitor.Exit(_lock);
			}
		}

		public static void AddProperty(string key, string desc) {
			Monitor.Enter(_lock);
			try {
				// The first description stored for a key wins; later calls with the same key are
				// ignored.
				if (!_propertyDescitptions.ContainsKey(key))
					_propertyDescitptions[key] = desc;
			}
			finally {
				Monitor.Exit(_lock);
			}
		}
	}
}
