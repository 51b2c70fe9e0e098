/*
 * Holds the parsed command-line settings: the config file path, the output format id and the help
 * flag.
 */
using Patterns4Net.Attributes.DesignPatterns;

namespace Patterns4Net.PatternEnforcer.Cmd
{
    [Immutable]
    public class Options
    {
        public Options()
        {
            Help = false;
        }

        public string ConfigFile { get; set; }
        public string OutputFormat { get; set; }
        public bool Help { get; set; }
        
        /// <summary>
        /// True only when ConfigFile is neither null nor empty, so both of those count as no config
        /// file.
        /// </summary>
        public bool HasConfigFile { get { return !string.IsNullOrEmpty(ConfigFile); } }

        /// <summary>
        /// Equality compares only ConfigFile and OutputFormat, not Help, and requires identical
        /// runtime types.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var other = (Options)obj;
            return string.Equals(ConfigFile, other.ConfigFile) &&
                   string.Equals(OutputFormat, other.OutputFormat);
        }

        public override int GetHashCode()
        {
            // Null properties hash as the empty string, which keeps equal instances' hashes equal.
            return (ConfigFile ?? string.Empty).GetHashCode() ^ (OutputFormat ?? string.Empty).GetHashCode();
        }
    }
}
