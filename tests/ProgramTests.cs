/*
 * Runs Program.Main in-process with the console output captured, and checks the printed text
 * against the Fixtures in this assembly and, where named, the enforcer's own assembly. The
 * expected lines pin down the plain, Visual Studio and xml formats, and how bad options,
 * unreadable assemblies and config files are handled. ArgumentsParser and Config are also tested
 * directly, with inputs written to temp files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Patterns4Net.Core;
using Patterns4Net.PatternEnforcer.Cmd;
using Patterns4Net.PatternEnforcer.Core.Config;
using Xunit;

namespace Patterns4Net.Tests
{
    /// <summary>
    /// Runs the program as a user would; all in one class, since the console is global.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// This assembly holds Fixtures, with one passing and one failing [Immutable] type.
        /// </summary>
        private static readonly string Tests = typeof(ProgramTests).Assembly.Location;
        /// <summary>
        /// The tests expect the enforcer's own assembly to report Options as failing the Immutable
        /// rule.
        /// </summary>
        private static readonly string Enforcer = typeof(Program).Assembly.Location;

        private const string ReadonlyOk = "Type ReadonlyPoint, pattern Immutable - OK (checked rules: 1)";
        private const string WritableError = "Type WritablePoint, pattern Immutable - ERROR, (checked rules: 1, errors: 1)";
        private const string WritableMessage = "The type WritablePoint is marked immutable, but it has an instance field that is not readonly.";
        private const string OptionsError = "Type Options, pattern Immutable - ERROR, (checked rules: 1, errors: 1)";

        /// <summary>
        /// Output is restored in finally, so a throwing Main does not leave the console redirected
        /// for later tests.
        /// </summary>
        private static string Run(params string[] args)
        {
            var original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Program.Main(args);
            }
            finally
            {
                Console.SetOut(original);
            }

            return output.ToString();
        }

        private static string WriteFile(string text)
        {
            // GetTempFileName creates an empty file with a unique name, which the text then
            // overwrites.
            var path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        [Theory]
        [InlineData()]
        [InlineData("-help")]
        public void ShowsUsage(params string[] args)
        {
            Assert.StartsWith("Pattern Enforcer is part of the Pattern4Net project.", Run(args));
        }

        [Theory]
        [InlineData("Unknown option -bogus.", "-bogus")]
        [InlineData("The option -config-file needs a value.", "-config-file")]
        public void ParseErrorsStopTheRun(string error, string option)
        {
            // Equal rather than Contains: the error is the whole output, so no assembly was
            // checked.
            Assert.Equal(error, Run(Tests, option));
        }

        [Fact]
        public void PrintsPlainTextForEachAssembly()
        {
            var output = Run(Tests, Enforcer);

            Assert.Contains(ReadonlyOk, output);
            // The message comes on the line right after its ERROR line.
            Assert.Contains(WritableError + Environment.NewLine + WritableMessage, output);
            Assert.Contains(OptionsError, output);
        }

        [Theory]
        [InlineData("vs", "Error:")]
        [InlineData("vs-warnings", "Warning:")]
        public void PrintsVisualStudioLinesForFailedRules(string format, string beginning)
        {
            // Only the failed rule is printed, as one line; "vs" makes it an error and
            // "vs-warnings" makes it a warning.
            var output = Run("-output-format", format, Tests);

            Assert.Equal(beginning + " The implementation of pattern Immutable in WritablePoint seems not to be valid. Reason: " +
                         WritableMessage + Environment.NewLine, output);
        }

        [Fact]
        public void PrintsOneXmlDocumentForAllAssemblies()
        {
            // Two assemblies still give one parseable document; names use Cecil's form, with '/'
            // before a nested type.
            var document = XDocument.Parse(Run("-output-format", "xml", Tests, Enforcer));

            Assert.Equal(new[] { "Patterns4Net.Tests.Fixtures/ReadonlyPoint", "Patterns4Net.Tests.Fixtures/WritablePoint", "Patterns4Net.PatternEnforcer.Cmd.Options" },
                         document.Descendants("code-element").Select(element => (string)element.Attribute("name")));
            // There is one error each for WritablePoint and Options.
            Assert.Equal(2, document.Descendants("error").Count());
        }

        [Fact]
        public void UnknownFormatWarnsAndPrintsPlainText()
        {
            var output = Run("-output-format", "html", Tests);

            // The warning comes first, and then the run goes on in plain text.
            Assert.StartsWith("Warning: output format with id html does not exist.", output);
            Assert.Contains(ReadonlyOk, output);
        }

        [Fact]
        public void UnreadableAssembliesAreReportedAndTheOthersChecked()
        {
            var notAssembly = WriteFile("not an assembly");
            // The missing file and the non-assembly are each reported, and the third argument is
            // still checked.
            var output = Run(Path.Combine(Path.GetTempPath(), "missing.dll"), notAssembly, Tests);

            Assert.Contains("An error occurred: Cannot read the assembly " + Path.Combine(Path.GetTempPath(), "missing.dll"), output);
            Assert.Contains("An error occurred: Cannot read the assembly " + notAssembly, output);
            Assert.Contains(ReadonlyOk, output);
        }

        [Fact]
        public void ConfigFileAddsCheckers()
        {
            // The config names this assembly, so SealedImmutableChecker joins ImmutableChecker:
            // each Immutable type gets 2 rules, and WritablePoint, neither sealed nor readonly,
            // fails both.
            var config = WriteFile(string.Format("<pattern-enforcer><assembly path=\"{0}\" /></pattern-enforcer>", Tests));
            var output = Run("-config-file", config, Tests);

            Assert.Contains("Type ReadonlyPoint, pattern Immutable - OK (checked rules: 2)", output);
            Assert.Contains("Type WritablePoint, pattern Immutable - ERROR, (checked rules: 2, errors: 2)", output);
            Assert.Contains("WritablePoint should be sealed.", output);

            // An unreadable config is reported first, and the run then goes on with
            // ImmutableChecker alone, at 1 rule.
            output = Run("-config-file", config + ".missing", Tests);
            Assert.StartsWith("Cannot read the configuration file " + config + ".missing", output);
            Assert.Contains(ReadonlyOk, output);
        }

        [Fact]
        public void ArgumentsParserRefusesReadOnlyProperties()
        {
            var others = new List<string>();
            var errors = new List<string>();
            // Trace: -has-config-file matches a property that cannot be written, so it is an
            // unknown option; a.dll is not an option; -output-format takes xml as its value.
            var options = ArgumentsParser.Parse<Options>(new[] { "-has-config-file", "a.dll", "-output-format", "xml" }, others, errors);

            Assert.Equal(new[] { "Unknown option -has-config-file." }, errors);
            Assert.Equal(new[] { "a.dll" }, others);
            Assert.Equal("xml", options.OutputFormat);
        }

        [Fact]
        public void ConfigTakesPathsFromItsFolderAndReportsBadFiles()
        {
            var errors = new StringBuilder();
            var config = WriteFile("<pattern-enforcer><assembly path=\"checkers/My.dll\" /></pattern-enforcer>");
            // The relative path is joined to the config file's folder, not to the working
            // directory.
            Assert.Equal(new[] { Path.Combine(Path.GetDirectoryName(config), "checkers/My.dll") }, Config.Create(config, errors).Assemblies);

            // The unclosed root is an XML error, so the config has no assemblies and the message
            // lands in errors.
            Assert.Empty(Config.Create(WriteFile("<pattern-enforcer>"), errors).Assemblies);
            Assert.StartsWith("Cannot read the configuration file", errors.ToString());
        }
    }
}
