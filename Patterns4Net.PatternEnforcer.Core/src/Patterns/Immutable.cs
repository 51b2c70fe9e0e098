using Mono.Cecil;
using Patterns4Net.Attributes;

namespace Patterns4Net.PatternEnforcer.Core.Patterns
{
    /// <summary>
    /// The pattern of a type marked [Immutable].
    /// </summary>
    public class Immutable : IPattern
    {
        public Immutable(TypeDefinition targetType)
        {
            TargetType = targetType;
        }

        public TypeDefinition TargetType { get; private set; }

        public string Name { get { return "Immutable"; } }
    }
}
