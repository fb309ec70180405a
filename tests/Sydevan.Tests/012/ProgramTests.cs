/*
 * Runs the service's Main in-process with Console redirected to capture what it writes, restoring
 * the real streams in finally so a failed assertion cannot leave later tests writing into a
 * StringWriter. With no reachable database Main returns 1 after one output line about the missing
 * WPF assembly and an error line about the database. The second test runs Main first and then
 * feeds console input to the DynamicDbContext prompts, showing that after Main they ask and report
 * on the console.
 */
using System;
using System.IO;
using ASMS2.SVC;
using Sydevan.Data.Dynamic;
using Xunit;

namespace Sydevan.Tests._012
{
    /// <summary>
    /// The Console collection keeps tests that swap the process-wide Console streams from running
    /// in parallel.
    /// </summary>
    [Collection("Console")]
    public class ProgramTests
    {
        [Fact]
        public void TheServiceSaysWhatFailedAndStopsWithoutADatabase()
        {
            var error = new StringWriter();
            var output = new StringWriter();
            var console = Console.Error;
            var consoleOut = Console.Out;
            Console.SetError(error);
            Console.SetOut(output);
            try
            {
                // Main returns 1 rather than throwing when the database cannot be reached.
                Assert.Equal(1, Program.Main(new string[0]));
            }
            finally
            {
                Console.SetError(console);
                Console.SetOut(consoleOut);
            }
            // Without WPF the start says so in one line and goes on to the database.
            Assert.Matches("^ASMS2 service: no WPF application, .*PresentationFramework[^\n]*\n\\z", output.ToString().Replace("\r", ""));
            Assert.StartsWith("ASMS2 service: the database cannot be reached: ", error.ToString());
        }

        [Fact]
        public void TheStartAsksOnTheConsoleBeforeANewDatabaseIsCreated()
        {
            var error = Console.Error;
            var input = Console.In;
            var output = Console.Out;
            var written = new StringWriter();
            Console.SetError(TextWriter.Null);
            Console.SetOut(written);
            try
            {
                Program.Main(new string[0]);
                // Input is set only after Main has run; each AskCreateNewDatabase reads one line,
                // Yes counting as yes and no as a refusal.
                Console.SetIn(new StringReader("Yes\nno\n"));
                Assert.True(DynamicDbContext.AskCreateNewDatabase("Data Source=srv;Initial Catalog=STOCK1"));
                Assert.False(DynamicDbContext.AskCreateNewDatabase("Data Source=srv;Initial Catalog=STOCK1"));
                DynamicDbContext.ShowMessageCreatedNewDatabase("Data Source=srv;Initial Catalog=STOCK1");
            }
            finally
            {
                Console.SetError(error);
                Console.SetIn(input);
                Console.SetOut(output);
            }
            // The prompt and the closing message name the catalog and data source taken from the
            // connection string.
            Assert.Contains("ASMS2 service: create the database STOCK1 on srv? (yes/no) ", written.ToString());
            Assert.EndsWith("ASMS2 service: database STOCK1 on srv created." + Environment.NewLine, written.ToString());
        }
    }
}
