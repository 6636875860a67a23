/*
 * Reads a JSON log file, keeps the entries of its Records array whose eventSource is
 * s3.amazonaws.com, and turns each one into an AuditEvent. Field values come from the base class
 * getters, and ParseMetaDataXML must first load metadata from the folder two levels above the
 * file's directory. Each event is then normalised: its object type becomes Bucket, Folder or File,
 * ARN identities and object names are shortened, and empty fields become "N/A". Events that
 * satisfy the specification filters are dropped.
 */
using Errors;
using Newtonsoft.Json.Linq;
using ParserInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DataParser
{
   public class AwsS3Parser : MetaDataParser, IParser
    {
        //----------------------------------------
        private string componentName;
        public AwsS3Parser(string compName)
        {
            this.componentName = compName;
        }

        //-----------------------------------------
        public IEnumerable<AuditEvent> ParseEvents(String filePath)
        {
            // Stays null, not an empty sequence, when ParseJson gives null or the JSON has no
            // Records array.
            IEnumerable<AuditEvent> events = null;
            try
            {
                FileInfo f = new FileInfo(filePath);
                // For a file at root/a/b/log.json the metadata is read from root, the parent of
                // the parent of the file's directory.
                ParseMetaDataXML(f.Directory.Parent.Parent.FullName);
                string fileText = File.ReadAllText(filePath);
                JObject json = ParseJson(fileText);
                // The query is deferred: filtering, mapping and normalising run only when the
                // caller enumerates the result, after this method and its try block have returned.
                if (json != null && json["Records"] != null)
                    events = (from jEvent in json["Records"] where (string)jEvent["eventSource"] == "s3.amazonaws.com" select jEvent)
                        .Select(evt => SelectMapped(evt))
                        .Select(evt => SelectManipulated(evt))
                        .Where(evt => !SpecificationFilters.Satisfied(evt));
            }
            catch (Exception e)
            {
                throw new SysazoCustomException("Error in parsing events for AWS S3", e.GetInnermostException());
            }
            return events;
        }

        //-----------------------------------------
        private AuditEvent SelectMapped(JToken evt)
        {
            string path = (string)GetFieldObjectName(evt);
            string objType = (string)GetFieldObjectType(evt);
            string who = (string)GetFieldWho(evt);
            DateTime when = (DateTime)GetFieldWhen(evt);
            string op = (string)GetFieldOperation(evt);
            string what = (string)GetFieldWhat(evt);
            string where = (string)GetFieldWhere(evt);
            string whereServer = "AWS S3";
            string comp = componentName;
            string severity = "";
            // The parsed time is moved to the machine's local zone before the event is built;
            // severity starts empty and is later set to "N/A".
            when = when.ToLocalTime();
            return new AuditEvent(whereServer, path, objType, who, when, op, what, where, severity, comp);
        }

        //------------------------------------------
        protected override AuditEvent SelectManipulated(AuditEvent auditEvent)
        {
            // The base call's return value is not used; the rest of this method goes on changing
            // the same instance.
            base.SelectManipulated(auditEvent);
            // Empty segments are removed, so "photos/" and "photos" both give one segment and the
            // first test classes them as Bucket.
            string[] nameSegments = (auditEvent.ObjectName ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (string.IsNullOrEmpty(auditEvent.ObjectType) || auditEvent.Operation == "HeadBucket" || auditEvent.Operation.StartsWith("REST.") || nameSegments.Length == 1)
            {
                auditEvent.ObjectType = "Bucket";
            }
            else if ((auditEvent.ObjectName ?? "").EndsWith("/") || auditEvent.Operation == "ListObjects" || auditEvent.Operation == "ListObjects - Failed" || auditEvent.Operation == "ListObjects - failed")
            {
                auditEvent.ObjectType = "Folder";
            }
            else
            {
                auditEvent.ObjectType = "File";
            }
            // Must run before the general ARN split below, which would otherwise turn
            // "arn:aws:iam::111:root" into a lowercase "root".
            if (!string.IsNullOrEmpty(auditEvent.Who) && auditEvent.Who.StartsWith("arn:") && auditEvent.Who.EndsWith(":root"))
            {
                auditEvent.Who = "Root";
            }
            if (!string.IsNullOrEmpty(auditEvent.Who) && auditEvent.Who.StartsWith("arn:"))
            {
                // Keeps only the text after the last colon, so "arn:aws:iam::111:user/dev" becomes
                // "user/dev".
                auditEvent.Who = auditEvent.Who.Split(':', StringSplitOptions.RemoveEmptyEntries).Last();
            }
            // Each null or empty field below is replaced with this marker.
            string NA = "N/A";
            if (string.IsNullOrEmpty(auditEvent.Component))
            {
                auditEvent.Component = NA;
            }
            if (string.IsNullOrEmpty(auditEvent.ObjectName))
            {
                auditEvent.ObjectName = NA;
            }
            if (string.IsNullOrEmpty(auditEvent.ObjectType))
            {
                auditEvent.ObjectType = NA;
            }
            if (string.IsNullOrEmpty(auditEvent.Operation))
            {
                auditEvent.Operation = NA;
            }
            if (string.IsNullOrEmpty(auditEvent.ServerName))
            {
                auditEvent.ServerName = NA;
            }
            if (string.IsNullOrEmpty(auditEvent.Severity))
            {
                auditEvent.Severity = NA;
            }
            if (string.IsNullOrEmpty(auditEvent.What))
            {
                auditEvent.What = NA;
            }
            if (string.IsNullOrEmpty(auditEvent.Where))
            {
                auditEvent.Where = NA;
            }
            if (string.IsNullOrEmpty(auditEvent.Who))
            {
                auditEvent.Who = NA;
            }
            // Runs after the "N/A" fill, so ObjectName is not null here; an ARN name such as
            // "arn:aws:s3:::photos" splits into arn, aws, s3 and photos, which leaves "photos".
            if (auditEvent.ObjectName.StartsWith("arn:"))
            {
                auditEvent.ObjectName = auditEvent.ObjectName.Split(':', StringSplitOptions.RemoveEmptyEntries).Last();
            }
            return auditEvent;
        }
    }
}
