/*
 * Captures what the library's trace source emits and checks it. MemoryListener records each
 * TraceEvent call as an event type and message in a static list shared across tests, guarded by a
 * lock on that list. The logging test tags its messages with a fresh GUID so it can pick its own
 * entries out of whatever else was written. A second test checks how ExceptionHelper flattens a
 * chain of inner exceptions into one string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Enterprise.ServiceCommon.Helper;
using Enterprise.ServiceCommon.Logging;
using Xunit;

namespace Enterprise.ServiceCommon.Tests
{
    /// <summary>
    /// The listener that App.config puts on the library's trace source; it keeps every entry.
    /// </summary>
    public class MemoryListener : TraceListener
    {
        /// <summary>
        /// Static, so it holds entries from every test in the run; readers copy it under the same
        /// lock that writers take.
        /// </summary>
        public static readonly List<Tuple<TraceEventType, string>> Entries = new List<Tuple<TraceEventType, string>>();

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            lock (Entries)
            {
                Entries.Add(Tuple.Create(eventType, message));
            }
        }

        /// <summary>
        /// Write and WriteLine discard their text, so only TraceEvent output reaches the list.
        /// </summary>
        public override void Write(string message)
        {
        }

        public override void WriteLine(string message)
        {
        }
    }

    public class LoggingTests
    {
        [Fact]
        public void EnterpriseTrace_WritesAtTheLevelsTheSwitchEnables()
        {
            // A fresh GUID makes this test's messages unique, because the shared list also holds
            // entries from other tests.
            string tag = Guid.NewGuid().ToString();
            EnterpriseTrace.Log("log " + tag);
            EnterpriseTrace.LogUsage("usage " + tag);
            EnterpriseTrace.LogWarning("warning " + tag);
            EnterpriseTrace.LogError("error " + tag, new InvalidOperationException("inner " + tag));
            EnterpriseTrace.LogDebug("debug {0}", tag);

            Tuple<TraceEventType, string>[] entries;
            // Copying under the lock keeps a concurrent write from changing the list while it is
            // read.
            lock (MemoryListener.Entries)
            {
                entries = MemoryListener.Entries.ToArray();
            }
            var mine = entries.Where(e => e.Item2.Contains(tag)).ToList();
            // Five calls give five tagged entries, yet the fifth must hold the exception text, so
            // the assertions expect LogError to yield two Error entries and LogDebug none at this
            // switch level.
            Assert.Equal(new[] { TraceEventType.Information, TraceEventType.Information, TraceEventType.Warning, TraceEventType.Error, TraceEventType.Error }, mine.Select(e => e.Item1).ToArray());
            Assert.Contains("System.InvalidOperationException: inner " + tag, mine[4].Item2);
            // The startup banner comes once, before the first entry.
            Assert.Equal(TraceEventType.Critical, entries[0].Item1);
            Assert.Contains("Entry assembly: ", entries[0].Item2);
            // Counted over the whole snapshot, not just this test's entries, so the banner must
            // appear once per process however many log calls follow.
            Assert.Single(entries, e => e.Item2.Contains("Entry assembly: "));
        }

        [Fact]
        public void GetExceptionMessage_JoinsTheChainOutermostFirst()
        {
            var exception = new Exception("outer", new Exception("middle", new Exception("inner")));

            // Each deeper level is prefixed with Inner exception message: and the parts are joined
            // by single spaces.
            Assert.Equal("Exception message: outer Inner exception message: middle Inner exception message: inner", ExceptionHelper.GetExceptionMessage(exception));
        }
    }
}
