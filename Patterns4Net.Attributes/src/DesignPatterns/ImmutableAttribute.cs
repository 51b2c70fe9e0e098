using System;

namespace Patterns4Net.Attributes.DesignPatterns
{
    /// <summary>
    /// Marks a type whose instances do not change once they are created.
    /// </summary>
    public class ImmutableAttribute : Attribute
    {
    }
}
