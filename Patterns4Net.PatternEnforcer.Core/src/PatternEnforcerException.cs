using System;

namespace Patterns4Net.PatternEnforcer.Core
{
    /// <summary>
    /// Thrown when an assembly to be checked cannot be read.
    /// </summary>
    public class PatternEnforcerException : ApplicationException
    {
        public PatternEnforcerException(string message, Exception innerException)
            :
                base(message, innerException)
        {
        }
    }
}
