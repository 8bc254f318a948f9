/*
 * Serves the event log kept by ILogAccessProvider. Get returns a filtered, paged slice of entries
 * as LogEntry objects. GetStats summarizes the whole log with the total, per-severity counts, and
 * the first and last timestamps.
 */
using Torverex.Contracts.Logging;
using Torverex.Contracts.Providers;
using Torverex.License.Contracts.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NSwag.Annotations;
using System;
using System.Linq;
using System.Net;
using SympholightWebApi.Entities;

namespace SympholightWebApi.Controllers
{
    [Authorize]
    [ApiController]
    [Route("api/[controller]")]
    [Ensure(LicenseOptions.FullEventLog)]
    public class LoggingController : ControllerBase
    {
        private readonly ILogAccessProvider m_logAccessProvider;

        public LoggingController(ILogAccessProvider logAccessProvider)
        {
            if (logAccessProvider == null) throw new ArgumentNullException(nameof(logAccessProvider));
            m_logAccessProvider = logAccessProvider;
        }

        [HttpGet]
        [SwaggerResponse(HttpStatusCode.OK, typeof(LogEntry[]))]
        public ActionResult<LogEntry[]> Get([FromQuery] LogSeverityFilter[] severity, int skip, int limit)
        {
            // A negative skip is clamped to 0. A limit of 0 or less, including a limit left out of
            // the query, means MaxLogEntriesCount entries.
            skip = (skip < 0) ? 0 : skip;
            limit = (limit <= 0) ? m_logAccessProvider.MaxLogEntriesCount : limit;
            LogSeverityFilter filter = default(LogSeverityFilter);
            // The chosen severities are OR-ed into one flag value: severity=Error&severity=Warning
            // gives Error | Warning. With none given, the filter stays at its default value.
            for (int i = 0; i < severity.Length; ++i)
            {
                filter = filter | severity[i];
            }
            // Paging runs after filtering and projection. For example, skip=10 and limit=5 return
            // the 11th through 15th matching entries, or fewer if the log is shorter.
            var response = m_logAccessProvider.GetEvents(filter).Select(entry => new LogEntry(entry)).Skip(skip).Take(limit);

            return Ok(response.ToArray());
        }

        [HttpGet("stats")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(LogStats))]
        public ActionResult<LogStats> GetStats()
        {
            var logEvents = m_logAccessProvider.GetEvents();
            var severities = logEvents.GroupBy(entry => entry.Severity).Select(x => new { Severity = x.Key, Count = x.Count() });
            // With an empty log, both timestamps fall back to the current local time instead of
            // reading First or Last.
            DateTime firstEntry = (logEvents.Count > 0) ? logEvents.First().TimeStamp : DateTime.Now;
            DateTime lastEntry = (logEvents.Count > 0) ? logEvents.Last().TimeStamp : DateTime.Now;
            LogStats result = new LogStats()
            {
                MaxEntries = m_logAccessProvider.MaxLogEntriesCount,
                TotalEntries = logEvents.Count,
                FirstEntry = firstEntry,
                LastEntry = lastEntry
            };
            // Counts come from the GroupBy above, so a severity with no entries leaves its field
            // untouched.
            foreach (var severity in severities)
            {
                switch (severity.Severity)
                {
                    case LogSeverity.Fatal:
                        result.FatalEntries = severity.Count;
                        break;
                    case LogSeverity.Error:
                        result.ErrorEntries = severity.Count;
                        break;
                    case LogSeverity.Warning:
                        result.WarningsEntries = severity.Count;
                        break;
                    case LogSeverity.Info:
                        result.InfoEntries = severity.Count;
                        break;
                    // Any severity other than Fatal, Error, Warning and Info is counted into
                    // DebugEntries.
                    default:
                        result.DebugEntries = severity.Count;
                        break;
                }
            }

            return Ok(result);
        }
    }
}
