/*
 * Writes results as one indented XML document. Start opens the document and the enforcer-results
 * root. Each Print call appends one element node per checked member, and End closes the root and
 * the writer. The XmlTextWriter is created in Start and shared through the xmlWriter field, so
 * Start must run before Print and End. The writer argument of Print and End is not used.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Patterns4Net.PatternEnforcer.Cmd.Output
{
    public class XmlOutput : IOutputFormatter
    {
        private XmlTextWriter xmlWriter;

        public void Start(TextWriter writer)
        {
            xmlWriter = new XmlTextWriter(writer);
            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("enforcer-results");            
        }

        public void Print(IEnumerable<Core.PatternEnforcer.ResultItem> result, TextWriter writer)
        {
            foreach (Core.PatternEnforcer.ResultItem resultItem in result)
            {
                // Each member becomes an element node. It holds a code-element with the member's
                // full name, plus its declaring type when it has one, followed by an errors node.
                xmlWriter.WriteStartElement("element");
                xmlWriter.WriteStartElement("code-element");
                xmlWriter.WriteAttributeString("name", resultItem.Member.FullName);
                if (resultItem.Member.DeclaringType != null)
                {
                    xmlWriter.WriteAttributeString("declaring-type", resultItem.Member.DeclaringType.FullName);
                }
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("errors");
            
                // Every pattern checked on the member is written, including valid ones, which
                // appear as a pattern element with no error children.
                foreach (var checkerResult in resultItem.CheckerResults)
                    Print(checkerResult, xmlWriter);

                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }

        }

        public void End(TextWriter writer)
        {
            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            xmlWriter.Close();
        }

        /// <summary>
        /// Prints result for one pattern.
        /// </summary>
        private static void Print(KeyValuePair<Attributes.IPattern, Core.CheckerResult> checkerResult, XmlTextWriter xmlWriter)
        {            
            xmlWriter.WriteStartElement("pattern");
            xmlWriter.WriteAttributeString("name", checkerResult.Key.Name);
            foreach (var error in checkerResult.Value.Errors)
            {
                xmlWriter.WriteStartElement("error");
                xmlWriter.WriteString(error.Message);
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }
    }
}
