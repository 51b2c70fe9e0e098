/*
 * Writes enforcement results as readable plain text. Each member and pattern pair gets a separator
 * line and a one-line OK or ERROR summary, and on failure its error messages follow. Start and End
 * write nothing, so all output comes from Print.
 */
using System.Collections.Generic;
using System.IO;

namespace Patterns4Net.PatternEnforcer.Cmd.Output
{
    public class CommandLineOutputFormatter : IOutputFormatter
    {
        public void Start(TextWriter writer)
        {
        }

        public void Print(IEnumerable<Core.PatternEnforcer.ResultItem> result, TextWriter writer)
        {
            foreach (Core.PatternEnforcer.ResultItem resultItem in result)
            {
                string memberName = GetMemberName(resultItem);
                // One block is written per pattern checked on the member, so a member with no
                // checker results produces no output.
                foreach (KeyValuePair<Attributes.IPattern, Core.CheckerResult> pair in
                    resultItem.CheckerResults)
                {
                    Attributes.IPattern pattern = pair.Key;
                    Core.CheckerResult results = pair.Value;

                    writer.WriteLine();
                    writer.WriteLine("-----------");
                    if (results.IsValid)
                        writer.WriteLine("{0}, pattern {1} - OK (checked rules: {2})", memberName,
                                         pattern.GetType().Name,
                                         results.CheckedRulesCount);
                    else
                    {
                        // Example: a failed check with 5 rules and 2 errors prints "ERROR,
                        // (checked rules: 5, errors: 2)" after the member and pattern type name,
                        // then two message lines.
                        writer.WriteLine("{0}, pattern {1} - ERROR, (checked rules: {2}, errors: {3})", memberName,
                                         pattern.GetType().Name, results.CheckedRulesCount, results.ErrorsCount);

                        foreach (Core.CheckerError error in results.Errors)
                        {
                            writer.WriteLine(error.Message);
                        }
                    }
                }
            }
        }

        public void End(TextWriter writer)
        {
        }
        
        /// <summary>
        /// Methods are shown with their declaring type's name and types by their own name. Any
        /// other member falls back to its ToString text.
        /// </summary>
        private static string GetMemberName(Core.PatternEnforcer.ResultItem resultItem)
        {
            if (resultItem.Member is Mono.Cecil.MethodDefinition)
                return string.Format("Type {0}, method {1}", resultItem.Member.DeclaringType.Name, resultItem.Member.Name);

            if (resultItem.Member is Mono.Cecil.TypeDefinition)
                return string.Format("Type {0}", resultItem.Member.Name);

            return resultItem.Member.ToString();            
        }
    }
}
