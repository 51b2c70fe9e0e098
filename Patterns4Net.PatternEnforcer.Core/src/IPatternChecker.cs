using Patterns4Net.Attributes;

namespace Patterns4Net.PatternEnforcer.Core
{
    /// <summary>
    /// The contract under which pattern checkers are exported; see PatternCheckerExportAttribute.
    /// </summary>
    public interface IPatternChecker : IChecker<IPattern>
    {
    }
}
