using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using System.Text;

namespace Patterns4Net.PatternEnforcer.Core.Config
{
    public static class CompositionContainerHelper
    {
        /// <summary>
        /// A container over this library and each assembly of the configuration; one that cannot
        /// be loaded is left out, with its message in errors.
        /// </summary>
        public static CompositionContainer GetContainer(Config config, StringBuilder errors)
        {
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(PatternEnforcer).Assembly));
            foreach (var path in config.Assemblies)
            {
                try
                {
                    catalog.Catalogs.Add(new AssemblyCatalog(Assembly.LoadFrom(path)));
                }
                catch (Exception ex) when (ex is IOException || ex is BadImageFormatException)
                {
                    errors.AppendLine(string.Format("Cannot load the assembly {0}. {1}", path, ex.Message));
                }
            }

            return new CompositionContainer(catalog);
        }

        /// <summary>
        /// Returns null, with the composition error in errors, when the enforcer cannot be made.
        /// </summary>
        public static PatternEnforcer GetPatternEnforcer(CompositionContainer container, StringBuilder errors)
        {
            try
            {
                return container.GetExportedValue<PatternEnforcer>();
            }
            catch (CompositionException ex)
            {
                errors.AppendLine(ex.Message);
                return null;
            }
        }
    }
}
