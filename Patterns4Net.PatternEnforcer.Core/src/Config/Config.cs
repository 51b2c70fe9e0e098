using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Patterns4Net.PatternEnforcer.Core.Config
{
    /// <summary>
    /// The assemblies that hold more pattern checkers, read from a file such as
    /// &lt;pattern-enforcer&gt;&lt;assembly path="MyCheckers.dll" /&gt;&lt;/pattern-enforcer&gt;.
    /// </summary>
    public class Config
    {
        private Config(IEnumerable<string> assemblies)
        {
            Assemblies = assemblies.ToList();
        }

        public IEnumerable<string> Assemblies { get; private set; }

        /// <summary>
        /// No file name gives no further assemblies; so does a file that cannot be read, whose
        /// message goes to errors. Relative paths are taken from the file's folder.
        /// </summary>
        public static Config Create(string configFile, StringBuilder errors)
        {
            if (string.IsNullOrEmpty(configFile))
                return new Config(new string[0]);

            try
            {
                var folder = Path.GetDirectoryName(Path.GetFullPath(configFile));
                var document = XDocument.Load(configFile);
                return new Config(document.Root.Elements("assembly").Attributes("path")
                                      .Select(path => Path.Combine(folder, path.Value)));
            }
            catch (Exception ex) when (ex is IOException || ex is XmlException || ex is UnauthorizedAccessException)
            {
                errors.AppendLine(string.Format("Cannot read the configuration file {0}. {1}", configFile, ex.Message));
                return new Config(new string[0]);
            }
        }
    }
}
