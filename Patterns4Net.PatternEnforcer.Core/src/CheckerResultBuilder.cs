using System.Collections.Generic;

namespace Patterns4Net.PatternEnforcer.Core
{
    /// <summary>
    /// Adds up the checked rules and errors of the child results into one result.
    /// </summary>
    public class CheckerResultBuilder
    {
        private readonly List<CheckerError> errors = new List<CheckerError>();
        private int checkedRulesCount;

        public void AddChildResult(CheckerResult result)
        {
            checkedRulesCount += result.CheckedRulesCount;
            errors.AddRange(result.Errors);
        }

        public CheckerResult Build()
        {
            return new CheckerResult(checkedRulesCount, errors);
        }
    }
}
