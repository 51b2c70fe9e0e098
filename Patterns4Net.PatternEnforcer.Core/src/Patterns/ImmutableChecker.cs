/*
 * Declares the single Immutable rule: every field of the pattern's type must be static or readonly
 * (initonly).
 */
using System.Linq;

namespace Patterns4Net.PatternEnforcer.Core.Patterns
{
    /// <summary>
    /// An immutable type may hold only readonly instance fields.
    /// </summary>
    [PatternCheckerExport(PatternType = typeof(Immutable))]
    public class ImmutableChecker : FluentPatternChecker<Immutable>
    {
        public ImmutableChecker()
        {
            // All returns true on an empty sequence, so a type with no fields passes, and a static
            // field never counts against it.
            Type(pattern => pattern.TargetType)
                .Check(type => type.Fields.All(field => field.IsStatic || field.IsInitOnly),
                       type => string.Format("The type {0} is marked immutable, but it has an instance field that is not readonly.", type.Name));
        }
    }
}
