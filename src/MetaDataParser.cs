/*
 * Loads MetaData.xml from a directory into a map from audit event field name to a JSON path, plus
 * a list of drop filters, then resolves each field of a record by evaluating its path with
 * SelectToken. Subclasses call ParseMetaDataXML before reading fields; until then every field
 * lookup returns null and no filter matches. SelectManipulated is a hook that returns the event
 * unchanged unless overridden.
 */
using Newtonsoft.Json.Linq;
using ParserInterfaces;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DataParser
{
    /// <summary>
    /// Base of the parsers: MetaData.xml maps each audit event field to the JSON path of its value
    /// inside one record, and lists the filters whose matching events are dropped.
    /// </summary>
    public abstract class MetaDataParser
    {
        //----------------------------------------
        private Dictionary<string, string> fieldPaths = new Dictionary<string, string>();
        /// <summary>
        /// Starts empty, so Satisfied is false for every event when no metadata has been loaded.
        /// </summary>
        protected SpecificationFilters SpecificationFilters = new SpecificationFilters();

        //----------------------------------------
        protected void ParseMetaDataXML(string directory)
        {
            XDocument metaData = XDocument.Load(Path.Combine(directory, "MetaData.xml"));
            // Replaces the whole map; two Field elements with the same Name make ToDictionary
            // throw.
            fieldPaths = metaData.Descendants("Field").ToDictionary(f => (string)f.Attribute("Name"), f => (string)f.Attribute("Path"));
            // A fresh instance on each load keeps filters from an earlier call from piling up.
            SpecificationFilters = new SpecificationFilters();
            foreach (XElement filter in metaData.Descendants("Filter"))
            {
                SpecificationFilters.Add((string)filter.Attribute("Field"), (string)filter.Attribute("Value"));
            }
        }

        //----------------------------------------
        protected JObject ParseJson(string fileText)
        {
            // Throws if the text is not a single JSON object, for instance a top-level array.
            return JObject.Parse(fileText);
        }

        //----------------------------------------
        private JToken GetField(JToken evt, string fieldName)
        {
            string path;
            // A field with no mapping gives null, as does a path that matches nothing in the
            // record.
            return fieldPaths.TryGetValue(fieldName, out path) ? evt.SelectToken(path) : null;
        }

        //----------------------------------------
        public virtual JToken GetFieldObjectName(JToken evt)
        {
            return GetField(evt, "ObjectName");
        }

        //----------------------------------------
        public virtual JToken GetFieldObjectType(JToken evt)
        {
            return GetField(evt, "ObjectType");
        }

        //----------------------------------------
        public virtual JToken GetFieldWho(JToken evt)
        {
            return GetField(evt, "Who");
        }

        //----------------------------------------
        public virtual JToken GetFieldWhen(JToken evt)
        {
            return GetField(evt, "When");
        }

        //----------------------------------------
        public virtual JToken GetFieldOperation(JToken evt)
        {
            return GetField(evt, "Operation");
        }

        //----------------------------------------
        public virtual JToken GetFieldWhat(JToken evt)
        {
            return GetField(evt, "What");
        }

        //----------------------------------------
        public virtual JToken GetFieldWhere(JToken evt)
        {
            return GetField(evt, "Where");
        }

        //----------------------------------------
        protected virtual AuditEvent SelectManipulated(AuditEvent auditEvent)
        {
            return auditEvent;
        }
    }
}
