using Sydevan.Asms2;
using Sydevan.Data.Business;
using System.Collections.Generic;
using Xunit;
using Xunit.Abstractions;

namespace Sydevan.Tests.Asms2
{
    public class ProbeTests
    {
        readonly ITestOutputHelper o;
        public ProbeTests(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Probe()
        {
            Asms2DbContext.Init();
            o.WriteLine("" + Context.Evaluator("[A] + 1", new Dictionary<string, object> { { "A", 2 } }));
            o.WriteLine("" + Context.Evaluator("Concat([A], 'x')", new Dictionary<string, object> { { "A", null } }));
            o.WriteLine("" + (Context.Evaluator("[A] +", null) == Context.InvalidExpression));
            o.WriteLine("" + Context.Evaluator("Coalesce([A], 'd')", new Dictionary<string, object> { { "A", null } }));
            o.WriteLine("" + Context.Evaluator("[Name] + '!'", new { Name = "n" }));
        }
    }
}
