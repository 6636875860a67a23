/*
 * Reads a JSON export whose events array lists activity, and turns each entry into an AuditEvent
 * with server name Dropbox and the component name given to the constructor. ParseMetaDataXML loads
 * metadata from two folders above the file's directory before any field getter runs. The result is
 * a lazy query, and it is null when the JSON has no events array. After the base normalisation,
 * operation names are title-cased, and events that satisfy the specification filters are dropped.
 */
using Errors;
using Newtonsoft.Json.Linq;
using ParserInterfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DataParser
{
    public class DropBoxParser : MetaDataParser, IParser
    {
        //--------------------------------------------
        string componentName;
        public DropBoxParser(string compName)
        {
            this.componentName = compName;
        }
        //-------------------------------------------
        public IEnumerable<AuditEvent> ParseEvents(string filePath)
        {
            IEnumerable<AuditEvent> events = null;
            try
            {
                FileInfo f = new FileInfo(filePath);
                ParseMetaDataXML(f.Directory.Parent.Parent.FullName);
                string fileText = File.ReadAllText(filePath);
                // This is a plain text replacement over the whole file, so every ".tag" key
                // becomes "dotTag", and so does any value that contains that substring.
                fileText = fileText.Replace(".tag", "dotTag");
                JObject json = ParseJson(fileText);
                if (json != null && json["events"] != null)
                    events = (from jEvent in json["events"] select jEvent)
                        .Select(evt => SelectMapped(evt))
                        .Select(evt => SelectManipulated(evt))
                        .Where(evt => !SpecificationFilters.Satisfied(evt));
            }
            catch (Exception e)
            {
                throw new SysazoCustomException("Error in parsing events for Dropbox", e.GetInnermostException());
            }
            return events;
        }
        //---------------------------------------------
        private AuditEvent SelectMapped(JToken evt)
        {
            string path = (string)GetFieldObjectName(evt);
            string objType = (string)GetFieldObjectType(evt);
            string who = (string)GetFieldWho(evt);
            DateTime when = (DateTime)GetFieldWhen(evt);
            string op = (string)GetFieldOperation(evt);
            string what = (string)GetFieldWhat(evt);
            string where = (string)GetFieldWhere(evt);
            string whereServer = "Dropbox";
            string comp = componentName;
            string severity = "";
            when = when.ToLocalTime();
            return new AuditEvent(whereServer, path, objType, who, when, op, what, where, severity, comp);
        }
        //------------------------------------------
        protected override AuditEvent SelectManipulated(AuditEvent auditEvent)
        {
            base.SelectManipulated(auditEvent);
            // ToTitleCase capitalises the first letter of each word and lowers the rest, so "file
            // download" becomes "File Download"; words that are already all uppercase keep their
            // case.
            if (auditEvent.Operation != null)
                auditEvent.Operation = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(auditEvent.Operation);
            return auditEvent;
        }
    }
}
