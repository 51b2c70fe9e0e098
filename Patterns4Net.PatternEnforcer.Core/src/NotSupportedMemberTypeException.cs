/*
 * Exception whose message names the unsupported member's type, the generic class and method where
 * it was met, and optional extra text appended at the end.
 */
using System;

namespace Patterns4Net.PatternEnforcer.Core
{
    public class NotSupportedMemberTypeException : ApplicationException
    {
        private const string MessageTemplate = "Member of the type {0} is not supported in generic class {1} (method {2}). {3}";

        public NotSupportedMemberTypeException(Type memberType, string className, string methodName, string additionalInfo = "")
            :
                base(string.Format(MessageTemplate, memberType.Name, className, methodName, additionalInfo))
        {
        }
    }
}
