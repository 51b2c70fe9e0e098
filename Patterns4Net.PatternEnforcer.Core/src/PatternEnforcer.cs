/*
 * Reads an assembly with Cecil and turns each [Immutable] attribute of its types into an Immutable
 * pattern. It then runs on that pattern each exported checker whose PatternType metadata equals
 * the pattern's runtime type. The checkers come from MEF through the importing constructor, so
 * which ones run depends on the catalog the container was built over. For each pattern, a
 * CheckerResultBuilder merges the checkers' results, and each type with at least one checked
 * pattern becomes a ResultItem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Patterns4Net.Attributes;
using Patterns4Net.Attributes.DesignPatterns;
using Patterns4Net.PatternEnforcer.Core.Patterns;

namespace Patterns4Net.PatternEnforcer.Core
{
    /// <summary>
    /// Finds the patterns of an assembly's types and runs on each the checkers exported for its
    /// pattern type.
    /// </summary>
    [Export]
    public class PatternEnforcer
    {
        /// <summary>
        /// One checked type with the merged result of each of its patterns that had at least one
        /// checker.
        /// </summary>
        public class ResultItem
        {
            public ResultItem(IMemberDefinition member, IDictionary<IPattern, CheckerResult> checkerResults)
            {
                Member = member;
                CheckerResults = checkerResults;
            }

            public IMemberDefinition Member { get; private set; }

            public IDictionary<IPattern, CheckerResult> CheckerResults { get; private set; }
        }

        private readonly IEnumerable<Lazy<IPatternChecker, IDictionary<string, object>>> checkers;

        /// <summary>
        /// MEF calls this constructor with every IPatternChecker export in the catalog; Lazy puts
        /// off making a checker until its Value is read.
        /// </summary>
        [ImportingConstructor]
        public PatternEnforcer([ImportMany] IEnumerable<Lazy<IPatternChecker, IDictionary<string, object>>> checkers)
        {
            this.checkers = checkers;
        }

        /// <summary>
        /// The whole list is made before it is returned, so a read error comes before any result.
        /// A pattern that no checker takes is left out, and so is a type with no checked pattern.
        /// </summary>
        public IEnumerable<ResultItem> CheckAssembly(string assemblyPath)
        {
            AssemblyDefinition assembly;
            try
            {
                assembly = AssemblyDefinition.ReadAssembly(assemblyPath);
            }
            catch (Exception ex) when (ex is IOException || ex is BadImageFormatException)
            {
                // Only these two read failures are wrapped; ProgramTests expects this message
                // after "An error occurred:", with the other assemblies still checked.
                throw new PatternEnforcerException(string.Format("Cannot read the assembly {0}. {1}", assemblyPath, ex.Message), ex);
            }

            var items = new List<ResultItem>();
            // GetTypes yields nested types as well, which is how the nested classes in Fixtures
            // get checked.
            foreach (var type in assembly.Modules.SelectMany(module => module.GetTypes()))
            {
                var results = new Dictionary<IPattern, CheckerResult>();
                foreach (var pattern in GetPatterns(type))
                {
                    // The match is exact type equality, so a checker exported for a base pattern
                    // type would not be picked for a derived pattern.
                    var patternCheckers = checkers.Where(checker => Equals(checker.Metadata["PatternType"], pattern.GetType())).ToList();
                    if (patternCheckers.Count == 0)
                        continue;

                    var builder = new CheckerResultBuilder();
                    foreach (var checker in patternCheckers)
                    {
                        builder.AddChildResult(checker.Value.Check(pattern));
                    }

                    // Each Immutable is a new instance with no overridden equality, so two
                    // patterns of one type never collide as keys.
                    results.Add(pattern, builder.Build());
                }

                if (results.Count > 0)
                    items.Add(new ResultItem(type, results));
            }

            return items;
        }

        private static IEnumerable<IPattern> GetPatterns(TypeDefinition type)
        {
            // Attributes are compared by full name, because Cecil gives attribute references
            // rather than loaded types; only [Immutable] yields patterns here.
            return type.CustomAttributes
                .Where(attribute => attribute.AttributeType.FullName == typeof(ImmutableAttribute).FullName)
                .Select(attribute => new Immutable(type));
        }
    }
}
