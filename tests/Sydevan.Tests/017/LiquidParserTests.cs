/*
 * Renders Liquid templates through FluidLiquidParser. A context's members are reachable by bare
 * name and also under input, and a collection is exposed as collection for loops. An R41 editor
 * context links to its next context, so nested tool and operation values resolve. Malformed
 * template syntax raises FormatException.
 */
using System;
using System.Collections.Generic;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.Common.Entities.Tooling;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.CommonExport.LiquidEngine;
using Sydevan.CAM.Expressions.Engines.LiquidParser.Entities;
using Sydevan.CAM.Generic.Common.Context;
using Xunit;

namespace Sydevan.Tests._017
{
    public class LiquidParserTests
    {
        public class Part : ILiquidSolvable
        {
            public string Name { get; set; }

            public double Length { get; set; }

            /// <summary>
            /// Lists the types whose members a template may read, and Part registers itself.
            /// </summary>
            public List<Type> ToRegister() => new List<Type> { typeof(Part) };
        }

        [Fact]
        public void Solve_ReachesMembersByNameAndAsInput()
        {
            var part = new Part { Name = "Door", Length = 720 };
            // Length 720 prints as "720", and the upcase filter turns Door into "DOOR".
            Assert.Equal("Door 720 DOOR", new FluidLiquidParser().Solve("{{ Name }} {{ input.Length }} {{ Name | upcase }}", part));
        }

        [Fact]
        public void SolveCollection_IteratesTheContexts()
        {
            var parts = new[] { new Part { Name = "A" }, new Part { Name = "B" } };
            Assert.Equal("A;B;", new FluidLiquidParser().SolveCollection("{% for p in collection %}{{ p.Name }};{% endfor %}", parts));
        }

        [Fact]
        public void Solve_OnR41ContextAsTheEditorBuildsIt()
        {
            var part = new ResultOptimizerPart();
            // The part is prepared with getBaseObject before the contexts wrap it, and the
            // expected output shows its key as 1.
            part.getBaseObject();
            var context = new ContextR41(part)
            {
                Tool = new DrillTool { Diameter = 12 },
                Operation = new OperationDefinitionR41 { FUNCTNAME = "DRILL", X = "12" },
                Next = new ContextR41(part) { Tool = new SawTool { Diameter = 4 }, Operation = new OperationDefinitionR41 { Y = "45" } }
            };
            // Next.Tool and Next.Operation reach the second context, which supplies 4 and 45.
            Assert.Equal("DRILL 12 12 4 45 1", new FluidLiquidParser().Solve("{{ Operation.FUNCTNAME }} {{ Operation.X }} {{ Tool.Diameter }} {{ Next.Tool.Diameter }} {{ Next.Operation.Y }} {{ part.Key }}", context));
        }

        [Fact]
        public void Solve_BadTemplate_Throws()
        {
            // The for tag has no loop variable or collection, so parsing fails.
            Assert.Throws<FormatException>(() => new FluidLiquidParser().Solve("{% for %}", new Part()));
        }
    }
}
