using System;
using System.Collections.Generic;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.CommonExport.LiquidEngine;
using Xunit;

namespace Sydevan.Tests.P017
{
    public class LiquidParserTests
    {
        public class Part : ILiquidSolvable
        {
            public string Name { get; set; }

            public double Length { get; set; }

            public List<Type> ToRegister() => new List<Type> { typeof(Part) };
        }

        [Fact]
        public void Solve_ReachesMembersByNameAndAsInput()
        {
            var part = new Part { Name = "Door", Length = 720 };
            Assert.Equal("Door 720 DOOR", new FluidLiquidParser().Solve("{{ Name }} {{ input.Length }} {{ Name | upcase }}", part));
        }

        [Fact]
        public void SolveCollection_IteratesTheContexts()
        {
            var parts = new[] { new Part { Name = "A" }, new Part { Name = "B" } };
            Assert.Equal("A;B;", new FluidLiquidParser().SolveCollection("{% for p in collection %}{{ p.Name }};{% endfor %}", parts));
        }

        [Fact]
        public void Solve_BadTemplate_Throws()
        {
            Assert.Throws<FormatException>(() => new FluidLiquidParser().Solve("{% for %}", new Part()));
        }
    }
}
