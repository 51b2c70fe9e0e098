using System;
using System.Linq;
using Mono.Cecil;

namespace Patterns4Net.PatternEnforcer.Core.ClassCheckers
{
    /// <summary>
    /// Runs the method checker on each method of the type that the selector accepts and merges the
    /// results.
    /// </summary>
    public class TypeMethodsChecker : IChecker<TypeDefinition>
    {
        private readonly Func<MethodDefinition, bool> selector;
        private readonly IChecker<MethodDefinition> checker;

        public TypeMethodsChecker(Func<MethodDefinition, bool> selector, IChecker<MethodDefinition> checker)
        {
            this.selector = selector;
            this.checker = checker;
        }

        public CheckerResult Check(TypeDefinition type)
        {
            var builder = new CheckerResultBuilder();
            foreach (var method in type.Methods.Where(selector))
            {
                builder.AddChildResult(checker.Check(method));
            }

            return builder.Build();
        }
    }
}
