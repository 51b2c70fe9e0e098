using System.Collections.Generic;
using System.Linq;

namespace Patterns4Net.PatternEnforcer.Core
{
    /// <summary>
    /// How many rules were checked and the errors of those that failed; valid when there are none.
    /// </summary>
    public class CheckerResult
    {
        public CheckerResult(int checkedRulesCount, IEnumerable<CheckerError> errors)
        {
            CheckedRulesCount = checkedRulesCount;
            Errors = errors.ToList();
        }

        public int CheckedRulesCount { get; private set; }

        public IEnumerable<CheckerError> Errors { get; private set; }

        public int ErrorsCount { get { return Errors.Count(); } }

        public bool IsValid { get { return ErrorsCount == 0; } }

        /// <summary>
        /// The result of one checked rule; the error is kept only when the rule is not valid.
        /// </summary>
        public static CheckerResult CreateSimpleResult(bool isValid, CheckerError error)
        {
            return new CheckerResult(1, isValid ? new CheckerError[0] : new[] { error });
        }
    }
}
