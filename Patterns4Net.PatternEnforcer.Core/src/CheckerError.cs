/*
 * Holds the message of one failed rule, fixed when the error is made.
 */
namespace Patterns4Net.PatternEnforcer.Core
{
    public class CheckerError
    {
        public CheckerError(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
