/*
 * Adapts the untyped `IPatternChecker` entry point to a typed one. `Check(IPattern)` casts the
 * subject to `TPattern` and forwards it to the abstract typed `Check`, throwing
 * `InvalidPatternException` when the subject is of another type.
 */
using System;
using Mono.Cecil;
using Patterns4Net.Attributes;
using Patterns4Net.PatternEnforcer.Core.ClassCheckers;

namespace Patterns4Net.PatternEnforcer.Core.Patterns
{
    public abstract class PatternCheckerBase<TPattern> : IPatternChecker
        where TPattern : class, IPattern
    {
        public class InvalidPatternException : ApplicationException
        {
            /// <summary>
            /// The verbatim string keeps its line breaks and indentation in the message, and `{1}`
            /// is filled in twice.
            /// </summary>
            private const string MessageTemplate = @"PatternCheckerBase subclass {0} should check only patterns of type {1} but it 
                got instance of {2} in SetPatternInstance. Have you specified the pattern in 
                PatternCheckerExportAttribute like this [PatternCheckerExport(PatternType={1})?";

            public InvalidPatternException(string className, string expectedPatternName, string actualPatternName)
                :
                    base(string.Format(MessageTemplate, className, expectedPatternName, actualPatternName))
            {
            }
        }

        protected abstract CheckerResult Check(TPattern pattern);

        public CheckerResult Check(IPattern subject)
        {
            // `as` also accepts instances of classes derived from `TPattern`; only a failed cast
            // takes the exception path.
            var pattern = subject as TPattern;
            if (pattern == null)
                throw new InvalidPatternException(GetType().Name, typeof (TPattern).Name, subject.GetType().Name);

            return Check(pattern);
        }
    }
}
