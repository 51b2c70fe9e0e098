/*
 * Runs the command-line enforcer. It parses options and assembly paths, picks an output formatter
 * from the format id, and builds the pattern enforcer from the configuration through the
 * composition container. It then checks each assembly in order and sends the results to the
 * formatter. Parse errors or a help request stop the run before any checking.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Text;

using Patterns4Net.Core;
using Patterns4Net.PatternEnforcer.Cmd.Output;
using Patterns4Net.PatternEnforcer.Core;
using Patterns4Net.PatternEnforcer.Core.Config;

namespace Patterns4Net.PatternEnforcer.Cmd
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var listOfAssemblies = new List<string>();
            var errors = new List<string>();
            // Arguments that are not options are collected into listOfAssemblies. Parse problems
            // are added to errors, and the program checks that list next.
            Options options = ArgumentsParser.Parse<Options>(args, listOfAssemblies, errors);

            if (errors.Count > 0)
            {

                Console.Write(string.Join("\n", errors));
                return;
            }

            // Running with no arguments at all also shows the usage text.
            if (options.Help || args.Count() == 0)
            {
                Console.WriteLine("Pattern Enforcer is part of the Pattern4Net project.");
                Console.WriteLine("usage: pattern-enforcer.exe [-config-file filename] [-output-format format-id] assembly1 assembly2 ...");
                Console.WriteLine("Supported output formats: plain-text (default), Visual Studio (id: vs), Visual Studio (shows errors as warnings, id:vs-warnings), xml (id: xml)");                
                return;
            }
            
            IOutputFormatter output;
            // Format ids are matched case-sensitively by ordinal comparison. An empty or
            // whitespace id selects plain text, and an unknown id prints a warning and falls back
            // to plain text rather than stopping.
            if (string.IsNullOrWhiteSpace(options.OutputFormat))
            {
                output = new CommandLineOutputFormatter();
            }
            else if (string.CompareOrdinal(options.OutputFormat, "vs") == 0)
            {
                output = new VisualStudioOutput();
            }
            else if (string.CompareOrdinal(options.OutputFormat, "xml") == 0)
            {
                output = new XmlOutput();
            }
            else if (string.CompareOrdinal(options.OutputFormat, "vs-warnings") == 0)
            {
                output = new VisualStudioOutput(true);
            }
            else
            {                
                Console.WriteLine("Warning: output format with id {0} does not exist. ", options.OutputFormat);                
                Console.WriteLine("Type 'pattern-enforcer -help' for list of supported out formats. "); 
                output = new CommandLineOutputFormatter();
            }
            
            
            // Config, container and enforcer creation all append their problems to the same
            // builder, so messages from every stage are printed together. The run continues unless
            // no enforcer could be obtained.
            var sbCompositionErrors = new StringBuilder();
            var enforcerConfig = Config.Create(options.ConfigFile, sbCompositionErrors);
            CompositionContainer container = CompositionContainerHelper.GetContainer(enforcerConfig, sbCompositionErrors);
            Core.PatternEnforcer enforcer = CompositionContainerHelper.GetPatternEnforcer(container, sbCompositionErrors);

            if (sbCompositionErrors.Length > 0)
            {
                Console.WriteLine(sbCompositionErrors);                
                Console.WriteLine();
            }


            if (enforcer == null)
                return;

            output.Start(Console.Out);
            foreach (var assemblyPath in listOfAssemblies)
            {
                // A PatternEnforcerException for one assembly is reported, and the loop moves on
                // to the next assembly. End still runs afterwards so the formatter can close its
                // output.
                try
                {
                    IEnumerable<Core.PatternEnforcer.ResultItem> result = enforcer.CheckAssembly(assemblyPath);
                    output.Print(result, Console.Out);
                }
                catch (Core.PatternEnforcerException ex)
                {
                    Console.WriteLine("An error occurred: " + ex.Message);
                }
            }
            output.End(Console.Out);
        }
    }
}
