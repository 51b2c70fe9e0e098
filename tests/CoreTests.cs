/*
 * Tests the fluent checker, HasMinimalImplementation and ImmutableChecker on nested sample types
 * that are read back with Cecil from this same assembly. SampleChecker declares one rule of each
 * kind, and Subject is built to fail some rules and pass others. The counts and messages therefore
 * show which rules ran and in what order their errors come.
 */
#define CONTRACTS_FULL
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using Mono.Cecil;
using Patterns4Net.Attributes;
using Patterns4Net.PatternEnforcer.Core.MethodCheckers;
using Patterns4Net.PatternEnforcer.Core.Patterns;
using Xunit;

namespace Patterns4Net.Tests
{
    public class CoreTests
    {
        public class SamplePattern : IPattern
        {
            public SamplePattern(TypeDefinition type, bool strict)
            {
                Type = type;
                Strict = strict;
            }

            public TypeDefinition Type { get; private set; }
            public bool Strict { get; private set; }
            public string Name { get { return "Sample"; } }
        }

        public class SampleChecker : FluentPatternChecker<SamplePattern>
        {
            public SampleChecker()
            {
                // Subject is not sealed, so this rule fails.
                Type(p => p.Type).Check(t => t.IsSealed, t => t.Name + " is not sealed");
                // Selects DoNothing and DoSomething, one rule each; only DoSomething, which
                // changes a field, fails.
                Type(p => p.Type).Methods(m => m.Name.StartsWith("Do")).Checker<HasMinimalImplementation>();
                // Count only returns a constant, so it passes.
                Method(p => p.Type.Methods.Single(m => m.Name == "Count")).Checker(new HasMinimalImplementation());
                // Runs only when Strict is true, adding the sixth rule; Subject is private, so it
                // fails.
                If(p => p.Strict).Check(p => p.Type.IsPublic, p => p.Type.Name + " is not public");
                // Wraps the type in an Immutable; Subject's count field is not readonly, so this
                // rule fails.
                Checker<ImmutableChecker>(p => new Immutable(p.Type));
            }
        }

        private class Subject
        {
            /// <summary>
            /// This is the writable instance field that fails the Immutable rule.
            /// </summary>
            private int count;
            public void DoNothing() { }
            public void DoSomething() { count++; }
            public int Count() { return 1; }
        }

        private class Methods
        {
            private static int counter;
            public void Empty() { }
            public void WithStatement() { Console.WriteLine(); }
            public int Constant() { return 42; }
            public int ReadsParameter(int x) { return x; }
            public int Arithmetic() { return counter + 1; }
            /// <summary>
            /// With CONTRACTS_FULL defined at the top, the conditional Contract.Requires call stays
            /// in the IL; the test still expects a precondition followed by a constant to count as
            /// minimal.
            /// </summary>
            public int RequiresThenConstant(int x) { Contract.Requires(x > 0); return 42; }
            public int RequiresThenParameter(int x) { Contract.Requires(x > 0); return x; }
            // The block is over 127 bytes of IL, so the compiler branches past it with brfalse, not brfalse.s.
            public int LongBranch()
            {
                if (counter != 0)
                {
                    Console.WriteLine("a"); Console.WriteLine("b"); Console.WriteLine("c"); Console.WriteLine("d");
                    Console.WriteLine("e"); Console.WriteLine("f"); Console.WriteLine("g"); Console.WriteLine("h");
                    Console.WriteLine("i"); Console.WriteLine("j"); Console.WriteLine("k"); Console.WriteLine("l");
                    Console.WriteLine("m");
                }
                return 42;
            }
        }

        private class WritableField
        {
            public int Value;
        }

        private class ReadonlyFields
        {
            private static int shared;
            /// <summary>
            /// The static field does not count against immutability; only the instance field has to
            /// be readonly.
            /// </summary>
            public readonly int Value = shared;
        }

        [Theory]
        [InlineData(false, 5)]
        [InlineData(true, 6)]
        public void FluentCheckerRunsEveryDeclaredRule(bool strict, int rules)
        {
            // Worked count: without Strict, 1 sealed rule + 2 Do methods + 1 Count + 1 immutable
            // rule = 5; Strict adds the public rule for 6.
            var result = new SampleChecker().Check(new SamplePattern(Cecil.Type(typeof(Subject)), strict));

            // The assertion fixes the order as well: the immutable error comes first, although its
            // rule is declared last.
            var expected = new[]
                               {
                                   "The type Subject is marked immutable, but it has an instance field that is not readonly.",
                                   "Subject is not sealed",
                                   "The body of method DoSomething in class Subject seems to be too complex."
                               }.ToList();
            if (strict)
                expected.Add("Subject is not public");
            Assert.Equal(rules, result.CheckedRulesCount);
            Assert.Equal(expected, result.Errors.Select(e => e.Message));
            Assert.False(result.IsValid);
        }

        [Theory]
        [InlineData("Empty", true)]
        [InlineData("WithStatement", false)]
        [InlineData("Constant", true)]
        [InlineData("ReadsParameter", false)]
        [InlineData("Arithmetic", false)]
        [InlineData("RequiresThenConstant", true)]
        [InlineData("RequiresThenParameter", false)]
        [InlineData("LongBranch", false)]
        public void HasMinimalImplementationJudgesTheBody(string method, bool valid)
        {
            // Each method body gives exactly one rule, valid or not.
            var result = new HasMinimalImplementation().Check(Cecil.Type(typeof(Methods)).Methods.Single(m => m.Name == method));

            Assert.Equal(valid, result.IsValid);
            Assert.Equal(1, result.CheckedRulesCount);
        }

        [Theory]
        [InlineData(typeof(WritableField), false)]
        [InlineData(typeof(ReadonlyFields), true)]
        public void ImmutableCheckerWantsReadonlyInstanceFields(Type type, bool valid)
        {
            var result = new ImmutableChecker().Check(new Immutable(Cecil.Type(type)));

            Assert.Equal(valid, result.IsValid);
            Assert.Equal(valid ? 0 : 1, result.ErrorsCount);
        }

        [Fact]
        public void PatternCheckerRefusesAPatternOfAnotherType()
        {
            // A checker given a pattern of another type must throw rather than return a failed
            // result.
            Assert.Throws<PatternCheckerBase<Immutable>.InvalidPatternException>(
                () => new ImmutableChecker().Check(new SamplePattern(Cecil.Type(typeof(Subject)), false)));
        }
    }
}
