using System.Collections.Generic;
using System.Linq;

namespace Patterns4Net.Core
{
    /// <summary>
    /// Maps options such as -some-name onto the writable property SomeName of a new T.
    /// </summary>
    public static class ArgumentsParser
    {
        /// <summary>
        /// A bool property is set to true, a string one to the next argument. Arguments that are
        /// not options go to otherArguments; unknown options and missing values go to errors.
        /// </summary>
        public static T Parse<T>(string[] args, IList<string> otherArguments, IList<string> errors) where T : new()
        {
            var result = new T();
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("-"))
                {
                    otherArguments.Add(args[i]);
                    continue;
                }

                var property = typeof(T).GetProperty(ToPropertyName(args[i].Substring(1)));
                if (property == null || !property.CanWrite)
                    errors.Add(string.Format("Unknown option {0}.", args[i]));
                else if (property.PropertyType == typeof(bool))
                    property.SetValue(result, true, null);
                else if (i + 1 < args.Length)
                    property.SetValue(result, args[++i], null);
                else
                    errors.Add(string.Format("The option {0} needs a value.", args[i]));
            }

            return result;
        }

        private static string ToPropertyName(string optionName)
        {
            return string.Concat(optionName.Split('-')
                                     .Where(part => part.Length > 0)
                                     .Select(part => char.ToUpperInvariant(part[0]) + part.Substring(1)));
        }
    }
}
