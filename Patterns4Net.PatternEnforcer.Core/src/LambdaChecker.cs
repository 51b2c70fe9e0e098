using System;

namespace Patterns4Net.PatternEnforcer.Core
{
    /// <summary>
    /// One rule given as a predicate; the error message is made only when the subject fails it.
    /// </summary>
    public class LambdaChecker<T> : IChecker<T>
    {
        private readonly Func<T, bool> check;
        private readonly Func<T, string> error;

        public LambdaChecker(Func<T, bool> check, Func<T, string> error)
        {
            this.check = check;
            this.error = error;
        }

        public CheckerResult Check(T subject)
        {
            var isValid = check(subject);
            return CheckerResult.CreateSimpleResult(isValid, isValid ? null : new CheckerError(error(subject)));
        }
    }
}
