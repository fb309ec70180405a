using System;
using System.IO;
using ASMS2.SVC;
using Xunit;

namespace Sydevan.Tests._012
{
    [Collection("Console")]
    public class ProgramTests
    {
        [Fact]
        public void TheServiceSaysWhatFailedAndStopsWithoutADatabase()
        {
            var error = new StringWriter();
            var console = Console.Error;
            Console.SetError(error);
            try
            {
                Assert.Equal(1, Program.Main(new string[0]));
            }
            finally
            {
                Console.SetError(console);
            }
            Assert.StartsWith("ASMS2 service: the database cannot be reached: ", error.ToString());
        }
    }
}
