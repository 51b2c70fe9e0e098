using Patterns4Net.Attributes.DesignPatterns;
using Patterns4Net.PatternEnforcer.Core;
using Patterns4Net.PatternEnforcer.Core.Patterns;

namespace Patterns4Net.Tests
{
    /// <summary>
    /// Nested, as the enforcer checks nested types too.
    /// </summary>
    public static class Fixtures
    {
        [Immutable]
        public sealed class ReadonlyPoint
        {
            public readonly int X;
        }

        [Immutable]
        public class WritablePoint
        {
            public int X;
        }
    }

    /// <summary>
    /// The README's example: the extra checker that ProgramTests names in a config file.
    /// </summary>
    [PatternCheckerExport(PatternType = typeof(Immutable))]
    public class SealedImmutableChecker : FluentPatternChecker<Immutable>
    {
        public SealedImmutableChecker()
        {
            Type(pattern => pattern.TargetType)
                .Check(type => type.IsSealed, type => type.Name + " should be sealed.");
        }
    }
}
