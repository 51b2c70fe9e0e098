/*
 * Writes only failed pattern checks, one line per error, each prefixed with "Error:" or "Warning:"
 * so it reads as a build diagnostic. Valid results produce nothing, and Start and End write
 * nothing.
 */
using System.Collections.Generic;
using System.IO;
using Mono.Cecil;

namespace Patterns4Net.PatternEnforcer.Cmd.Output
{
    public class VisualStudioOutput : IOutputFormatter
    {
        /// <summary>
        /// Set once by the constructor. When true, every reported error is printed as a warning
        /// line instead.
        /// </summary>
        private bool showWarnings;
        
        public VisualStudioOutput(bool showWarnings = false)
        {
            this.showWarnings = showWarnings;
        }
        
        public void Start(TextWriter writer)
        {
        }

        public void Print(IEnumerable<Core.PatternEnforcer.ResultItem> result, TextWriter writer)
        {            
            foreach (Core.PatternEnforcer.ResultItem resultItem in result)
            {
                string memberName = GetMemberName(resultItem);
                foreach (KeyValuePair<Attributes.IPattern, Core.CheckerResult> pair in resultItem.CheckerResults)
                {
                    Attributes.IPattern pattern = pair.Key;
                    Core.CheckerResult results = pair.Value;
                    

                    // Successful checks are skipped entirely; unlike the plain-text format, no OK
                    // summary is printed.
                    if (results.IsValid)
                        continue;

                    foreach (Core.CheckerError error in results.Errors)
                    {
                        // Example: an error on method Save of type Repo prints "Error: The
                        // implementation of pattern P in Repo.Save seems not to be valid. Reason:
                        // " followed by the message. Here the pattern's Name is used, not its type
                        // name.
                        writer.WriteLine("{0} The implementation of pattern {1} in {2} seems not to be valid. Reason: {3}",
                                         GetBeginning(), pattern.Name, memberName, error.Message);
                    }
                }
            }
        }

        private string GetBeginning()
        {
            if (!showWarnings)
                return "Error:";
            return "Warning:";            
        }

        public void End(TextWriter writer)
        {
        }

        private static string GetMemberName(Core.PatternEnforcer.ResultItem resultItem)
        {
            if (resultItem.Member is MethodDefinition)
                return string.Format("{0}.{1}", resultItem.Member.DeclaringType.Name, resultItem.Member.Name);

            if (resultItem.Member is TypeDefinition)
                return resultItem.Member.Name;

            return resultItem.Member.ToString();
        }
    }
}
