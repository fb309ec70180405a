/*
 * Checks three pieces of the shared library by reading what log4net recorded: a queue that runs
 * posted items one at a time, the static Logger, and timed monitoring scopes. The static
 * constructor attaches one MemoryAppender that every test shares. Its events are never cleared, so
 * each test searches them for a fresh GUID and ignores what other tests logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using ASMS2.Common;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Xunit;

namespace Sydevan.Tests._003
{
	public class QueueAndLoggingTests
	{
		/// <summary>
		/// Holds every event logged while the test class runs, in the order the events arrived.
		/// </summary>
		static readonly MemoryAppender log = new MemoryAppender();

		static QueueAndLoggingTests()
		{
			// ConfigManager's first use loads the log4net section, which drops appenders added before it.
			RuntimeHelpers.RunClassConstructor(typeof(ConfigManager).TypeHandle);
			// The repository is taken from Logger's own assembly so that this appender receives
			// what Logger writes.
			BasicConfigurator.Configure(LogManager.GetRepository(typeof(Logger).Assembly), log);
		}

		/// <summary>
		/// Keeps the appender's order, so the tests can index the results by position: entry first,
		/// then later messages.
		/// </summary>
		static LoggingEvent[] Logged(string text) => log.GetEvents().Where(e => e.RenderedMessage.Contains(text)).ToArray();

		/// <summary>
		/// Logger prefixes each message with '[', the calling type's full name and '.'; each test
		/// then adds its method name and '] '.
		/// </summary>
		const string Tag = "[Sydevan.Tests._003.QueueAndLoggingTests.";

		[Fact]
		public void ActionBlock_runs_posted_items_in_order_on_one_thread_until_completed()
		{
			var seen = new List<(int, int)>();
			var done = new CountdownEvent(3);
			// The list is not synchronized, so the checks below only hold if the block runs the
			// items one at a time.
			var block = new ActionBlock<int>(x => { seen.Add((x, Environment.CurrentManagedThreadId)); done.Signal(); });
			block.Post(1);
			block.Post(2);
			block.Post(3);
			// The wait is bounded, so a block that stalls fails the test instead of hanging it.
			Assert.True(done.Wait(5000));
			Assert.Equal(new[] { 1, 2, 3 }, seen.Select(s => s.Item1));
			// One distinct thread id means all three items ran on the same thread.
			Assert.Single(seen.Select(s => s.Item2).Distinct());
			block.Complete();
			// Once Complete is called, posting throws InvalidOperationException; the item is not
			// quietly dropped.
			Assert.Throws<InvalidOperationException>(() => block.Post(4));
		}

		[Fact]
		public void Logger_tags_messages_with_the_caller_outside_the_library()
		{
			string id = Guid.NewGuid().ToString("N");
			Logger.Info(id + " info");
			Logger.Error("{0} error", id);
			// The exception overload logs the exception's own text, without the caller tag, as the
			// StartsWith check below shows.
			Logger.Error(new InvalidOperationException(id));
			var e = Logged(id);
			Assert.Equal(Tag + "Logger_tags_messages_with_the_caller_outside_the_library] " + id + " info", e[0].RenderedMessage);
			Assert.Equal((Level.Error, Tag + "Logger_tags_messages_with_the_caller_outside_the_library] " + id + " error"), (e[1].Level, e[1].RenderedMessage));
			Assert.StartsWith("System.InvalidOperationException: " + id, e[2].RenderedMessage);
		}

		[Fact]
		public void MonitoringScope_logs_entry_steps_and_exit_under_one_id()
		{
			string name = Guid.NewGuid().ToString("N");
			string id;
			using (var scope = new MonitoringScope(name))
			{
				// The tag contains no spaces, so splitting the entry message "[...] id entering
				// ..." on spaces leaves the scope id at index 1.
				id = Logged("'" + name + "'")[0].RenderedMessage.Split(' ')[1];
				scope.Debug("  step " + name + " ");
				// A blank DebugAndRestart adds no message that carries the id, which the count of
				// three below confirms.
				scope.DebugAndRestart(" ");
			}
			var e = log.GetEvents().Where(x => x.RenderedMessage.Contains(id)).Select(x => x.RenderedMessage).ToArray();
			Assert.Equal(3, e.Length);
			Assert.StartsWith(Tag + "MonitoringScope_logs_entry_steps_and_exit_under_one_id] " + id + " entering monitored scope '" + name + "' at ", e[0]);
			// The step text is trimmed: "  step name " is logged as "id step name after Nms".
			Assert.Matches(id + " step " + name + @" after \d+ms$", e[1]);
			// The exit time may have a fractional part, written with either '.' or ',', so the
			// pattern accepts both.
			Assert.Matches(id + " leaving monitored scope '" + name + @"' after [\d.,]+ms$", e[2]);
		}
	}
}
