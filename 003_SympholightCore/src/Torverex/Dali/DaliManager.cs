using System;
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Dali.Engine;

namespace Torverex.Dali
{
	/// <summary>
	/// Keeps the engines of the DALI lines by line id.
	/// </summary>
	public sealed class DaliManager : IDisposable
	{
		private readonly Dictionary<Guid, IDaliLineEngine> _lines = new Dictionary<Guid, IDaliLineEngine>();

		/// <summary>
		/// Creates the engine of a line (its thread is started by the caller); an existing line
		/// keeps its engine.
		/// </summary>
		public IDaliLineEngine AddDaliLine(Guid id, DaliLineInputType lineInputType, TaskManageType taskManageType)
		{
			lock (_lines)
			{
				if (!_lines.TryGetValue(id, out var engine))
					_lines[id] = engine = new DaliLineEngine(id, lineInputType, taskManageType);
				return engine;
			}
		}

		public IDaliLineEngine GetDaliLineEngine(Guid id)
		{
			lock (_lines)
			{
				return _lines.TryGetValue(id, out var engine) ? engine : null;
			}
		}

		public void RemoveDaliLine(Guid id)
		{
			IDaliLineEngine engine;
			lock (_lines)
			{
				if (!_lines.TryGetValue(id, out engine))
					return;
				_lines.Remove(id);
			}

			engine.StopEngineThread();
		}

		public void Dispose()
		{
			IDaliLineEngine[] engines;
			lock (_lines)
			{
				engines = new List<IDaliLineEngine>(_lines.Values).ToArray();
				_lines.Clear();
			}

			foreach (var engine in engines)
				engine.StopEngineThread();
		}
	}
}
