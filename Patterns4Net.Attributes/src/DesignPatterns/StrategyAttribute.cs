using System;

namespace Patterns4Net.Attributes.DesignPatterns
{
    /// <summary>
    /// Marks the common interface of interchangeable algorithms.
    /// </summary>
    public class StrategyAttribute : Attribute
    {
    }
}
