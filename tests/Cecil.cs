using System;
using Mono.Cecil;

namespace Patterns4Net.Tests
{
    /// <summary>
    /// Reads the types of this test assembly with Cecil, as the enforcer reads the checked ones.
    /// </summary>
    public static class Cecil
    {
        private static readonly ModuleDefinition Module = ModuleDefinition.ReadModule(typeof(Cecil).Assembly.Location);

        public static TypeDefinition Type(Type type)
        {
            return Module.GetType(type.FullName.Replace('+', '/'));
        }
    }
}
