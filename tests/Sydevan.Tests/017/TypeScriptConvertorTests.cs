/*
 * Generates TypeScript declarations from .NET types through TypeScriptConvertorBuilder. Build
 * names the root variable input, drops Uri members, maps int? to int, keeps .NET member casing and
 * optionally includes methods. Convert declares every type reached from the root, including list
 * element types and enums with their values, and ends with a const of the root type. An
 * ExpandoObject gets a made-up inputType built from its current values.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Sydevan.TypeScriptConverter;
using Xunit;

namespace Sydevan.Tests._017
{
    public class TypeScriptConvertorTests
    {
        /// <summary>
        /// Explicit values are written into the enum declaration, so Saw appears as 4.
        /// </summary>
        public enum Kind { Drill = 1, Saw = 4 }

        public class Child
        {
            public double Depth { get; set; }
        }

        public class Root
        {
            public string Name { get; set; }
            public int? Count { get; set; }
            public List<Child> Children { get; set; }
            public Kind Kind { get; set; }
            /// <summary>
            /// Uri is a skipped type, so this member is left out of the output.
            /// </summary>
            public Uri Skipped { get; set; }
            public string Describe(int times) => Name;
        }

        /// <summary>
        /// Passing false to FollowTypeScriptNamingConvention keeps member names as in .NET, so
        /// Count stays capitalised.
        /// </summary>
        private static TypeScriptConvertor Build(bool methods) => new TypeScriptConvertorBuilder().AddName("input").AddSkipType(typeof(Uri))
            .AddRerouteType(typeof(int?), typeof(int)).AddMethods(methods).FollowTypeScriptNamingConvention(false).build();

        [Fact]
        public void Convert_DeclaresReachedTypesAndTheRoot()
        {
            string text = Build(false).Convert(typeof(Root));
            Assert.Contains("declare class Root {", text);
            // int? is rerouted to int, which is emitted as number.
            Assert.Contains("    Count: number;", text);
            Assert.Contains("    Children: Child[];", text);
            // Child is declared only because Children reaches it.
            Assert.Contains("    Depth: number;", text);
            Assert.Contains("declare enum Kind {", text);
            Assert.Contains("    Saw = 4,", text);
            Assert.DoesNotContain("Skipped", text);
            Assert.DoesNotContain("Describe", text);
            Assert.EndsWith("const input: Root = new Root();" + Environment.NewLine, text);
            // The default builder includes methods and applies TypeScript naming, so Describe
            // becomes describe, with its int parameter as number.
            Assert.Contains("    describe(times: number): string;", new TypeScriptConvertorBuilder().build().Convert(typeof(Root)));
        }

        [Fact]
        public void Convert_ExpandoFromItsValues()
        {
            dynamic context = new ExpandoObject();
            context.Length = 720.5;
            context.Label = "Door";
            // The cast binds the call at compile time instead of through dynamic dispatch.
            string text = Build(false).Convert((object)context);
            Assert.Contains("declare class inputType {", text);
            Assert.Contains("    Length: number;", text);
            // The double becomes number and the string stays string, each taken from the value's
            // runtime type.
            Assert.Contains("    Label: string;", text);
            Assert.Contains("const input: inputType = new inputType();", text);
        }
    }
}
