namespace Patterns4Net.PatternEnforcer.Core
{
    /// <summary>
    /// Checks one subject against its rules.
    /// </summary>
    public interface IChecker<T>
    {
        CheckerResult Check(T subject);
    }
}
