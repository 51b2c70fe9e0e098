using System;
using System.ComponentModel.Composition;

namespace Patterns4Net.PatternEnforcer.Core
{
    /// <summary>
    /// Exports a pattern checker as an IPatternChecker, with the type of the pattern that it checks
    /// as the metadata PatternType.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class PatternCheckerExportAttribute : ExportAttribute
    {
        public PatternCheckerExportAttribute()
            :
                base(typeof(IPatternChecker))
        {
        }

        public Type PatternType { get; set; }
    }
}
