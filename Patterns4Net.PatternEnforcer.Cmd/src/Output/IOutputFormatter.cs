/*
 * Defines interchangeable output formats. Program calls Start once, Print once per checked
 * assembly, then End once, all with the same writer.
 */
using System.IO;
using Patterns4Net.Attributes.DesignPatterns;

namespace Patterns4Net.PatternEnforcer.Cmd.Output
{
    [Strategy]
    public interface IOutputFormatter
    {
        void Start(TextWriter writer);
        void Print(System.Collections.Generic.IEnumerable<Core.PatternEnforcer.ResultItem> result, TextWriter writer);
        void End(TextWriter writer);
    }    
}
