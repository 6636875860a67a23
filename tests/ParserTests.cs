/*
 * Checks the three parsers end to end by writing a JSON log into a fresh temp tree whose root
 * holds a copy of the shipped MetaData.xml, running ParseEvents and comparing the resulting
 * AuditEvent fields. One test edits the copied MetaData.xml to add a filter, and one omits it to
 * check the wrapped exception. The JSON strings use single quotes, which Json.NET's parser
 * accepts.
 */
using DataParser;
using Errors;
using ParserInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs each parser on a log laid out as a caller lays it out: the log at root/a/b/log.json,
    /// the shipped MetaData.xml in root.
    /// </summary>
    public class ParserTests
    {
        //----------------------------------------
        private const string S3Log = @"{'Records':[
            {'eventSource':'s3.amazonaws.com','eventTime':'2026-01-02T03:04:05Z','eventName':'GetObject','eventType':'AwsApiEvent','sourceIPAddress':'203.0.113.5',
             'userIdentity':{'arn':'arn:aws:iam::111122223333:user/alice'},
             'resources':[{'type':'AWS::S3::Object','ARN':'arn:aws:s3:::finance/reports/q1.csv'},{'type':'AWS::S3::Bucket','ARN':'arn:aws:s3:::finance'}]},
            {'eventSource':'s3.amazonaws.com','eventTime':'2026-01-02T03:05:00Z','eventName':'PutObject','eventType':'AwsApiEvent','sourceIPAddress':'203.0.113.5',
             'userIdentity':{'arn':'arn:aws:iam::111122223333:root'},
             'resources':[{'type':'AWS::S3::Object','ARN':'arn:aws:s3:::finance/reports/'}]},
            {'eventSource':'s3.amazonaws.com','eventTime':'2026-01-02T03:06:00Z','eventName':'GetBucketAcl','eventType':'AwsApiCall','sourceIPAddress':'203.0.113.5',
             'userIdentity':{'arn':'arn:aws:iam::111122223333:user/alice'},
             'resources':[{'type':'AWS::S3::Bucket','ARN':'arn:aws:s3:::finance'}]},
            {'eventSource':'s3.amazonaws.com','eventTime':'2026-01-02T03:06:30Z','eventName':'ListBuckets','eventType':'AwsApiCall','sourceIPAddress':'203.0.113.5',
             'userIdentity':{'arn':'arn:aws:iam::111122223333:user/alice'}},
            {'eventSource':'s3.amazonaws.com','eventTime':'2026-01-02T03:06:40Z','eventName':'GetObject','eventType':'AwsApiEvent','sourceIPAddress':'198.51.100.9',
             'userIdentity':{'type':'AWSAccount','accountId':'anonymous'},'resources':[{'type':'AWS::S3::Object','ARN':'arn:aws:s3:::public/logo.png'}]},
            {'eventSource':'ec2.amazonaws.com','eventTime':'2026-01-02T03:07:00Z','eventName':'RunInstances','eventType':'AwsApiCall','sourceIPAddress':'203.0.113.5',
             'userIdentity':{'arn':'arn:aws:iam::111122223333:user/alice'}}]}";

        //----------------------------------------
        private static string WriteLog(string metaData, string json)
        {
            // A random directory name gives every call its own tree, so tests do not see each
            // other's logs or metadata.
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "a", "b"));
            if (metaData != null)
            {
                // Copies from MetaData/<name> under the test output directory, so the shipped file
                // for each parser must be deployed there.
                File.Copy(Path.Combine(AppContext.BaseDirectory, "MetaData", metaData, "MetaData.xml"), Path.Combine(root, "MetaData.xml"));
            }
            // The log sits two levels below MetaData.xml, the depth
            // FilterInMetaDataDropsMatchingEvents walks back up with Parent.Parent.
            string log = Path.Combine(root, "a", "b", "log.json");
            File.WriteAllText(log, json);
            return log;
        }

        //----------------------------------------
        [Fact]
        public void AwsS3ParserKeepsS3RecordsAndNamesTheirObjects()
        {
            List<AuditEvent> events = new AwsS3Parser("Finance").ParseEvents(WriteLog("AwsS3", S3Log)).ToList();

            // Six records give five events: the ec2 record is not in the result. ObjectName is
            // expected as the first resource's ARN without its "arn:aws:s3:::" prefix, so q1.csv
            // wins over the bucket, and a record with no resources gets "N/A".
            Assert.Equal(new[] { "finance/reports/q1.csv", "finance/reports/", "finance", "N/A", "public/logo.png" }, events.Select(e => e.ObjectName));
            // An object ARN ending in "/" is expected as Folder, other objects as File, and
            // ListBuckets, which lists no resources, still as Bucket.
            Assert.Equal(new[] { "File", "Folder", "Bucket", "Bucket", "File" }, events.Select(e => e.ObjectType));
            // Who is the ARN part after the account, "Root" for a root ARN, and "N/A" for the
            // anonymous identity that has no ARN.
            Assert.Equal(new[] { "user/alice", "Root", "user/alice", "user/alice", "N/A" }, events.Select(e => e.Who));
            AuditEvent first = events[0];
            Assert.Equal(("AWS S3", "GetObject", "AwsApiEvent", "203.0.113.5", "N/A", "Finance"), (first.ServerName, first.Operation, first.What, first.Where, first.Severity, first.Component));
            // The UTC timestamp is expected in local time, so this holds in any time zone the
            // tests run in.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc).ToLocalTime(), first.When);
        }

        //----------------------------------------
        [Fact]
        public void DropBoxParserTitleCasesOperationsAndReadsTags()
        {
            string json = @"{'events':[
                {'timestamp':'2026-01-02T03:04:05Z','event_category':{'.tag':'file_operations'},'event_type':{'.tag':'file_add','description':'added files and/or folders'},
                 'actor':{'.tag':'user','user':{'.tag':'team_member','email':'alice@example.com'}},'origin':{'geo_location':{'ip_address':'203.0.113.5'}},
                 'assets':[{'.tag':'file','path':{'contextual':'/Finance/q1.csv'}}]},
                {'timestamp':'2026-01-02T03:05:00Z','event_category':{'.tag':'sharing'},'event_type':{'.tag':'shared_folder_create','description':'created shared folder'},
                 'actor':{'.tag':'user','user':{'.tag':'team_member','email':'bob@example.com'}},'origin':{'geo_location':{'ip_address':'198.51.100.7'}},
                 'assets':[{'.tag':'folder','path':{'contextual':'/Finance'}}]}]}";

            List<AuditEvent> events = new DropBoxParser("Finance").ParseEvents(WriteLog("DropBox", json)).ToList();

            // Operation is the event_type description with each word capitalised, including the
            // letter after the slash in "and/or".
            Assert.Equal(new[] { "Added Files And/Or Folders", "Created Shared Folder" }, events.Select(e => e.Operation));
            // ObjectType is the asset's .tag, What the event_category's .tag.
            Assert.Equal(new[] { "file", "folder" }, events.Select(e => e.ObjectType));
            Assert.Equal(new[] { "file_operations", "sharing" }, events.Select(e => e.What));
            AuditEvent first = events[0];
            Assert.Equal(("Dropbox", "/Finance/q1.csv", "alice@example.com", "203.0.113.5", "Finance"), (first.ServerName, first.ObjectName, first.Who, first.Where, first.Component));
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc).ToLocalTime(), first.When);
        }

        //----------------------------------------
        private static string GSuiteItem(string app, string events, string ipAddress = "'ipAddress':'203.0.113.5',")
        {
            // Passing an empty ipAddress leaves the field out of the item, which the meet case
            // uses to test Where.
            return "{'id':{'time':'2026-01-02T03:04:05.000Z','applicationName':'" + app + "'},'actor':{'email':'alice@example.com'}," + ipAddress + "'events':[" + events + "]}";
        }

        //----------------------------------------
        private static string GSuiteEvent(string name, string parameters)
        {
            // type is the name plus "_type", so the expected ObjectType shows when an app falls
            // back to the event's type.
            return "{'type':'" + name + "_type','name':'" + name + "','parameters':[" + parameters + "]}";
        }

        //----------------------------------------
        [Fact]
        public void GSuiteParserHandsEachApplicationToItsParser()
        {
            string[] items =
            {
                GSuiteItem("drive", GSuiteEvent("edit", "{'name':'primary_event','boolValue':true},{'name':'doc_title','value':'Budget'},{'name':'doc_type','value':'spreadsheet'},{'name':'visibility','value':'private'}")),
                GSuiteItem("login", GSuiteEvent("login_success", "{'name':'login_type','value':'google_password'}")),
                GSuiteItem("saml", GSuiteEvent("login_success", "{'name':'application_name','value':'Payroll'},{'name':'initiated_by','value':'idp'}")),
                GSuiteItem("mobile", GSuiteEvent("DEVICE_SYNC_EVENT", "{'name':'DEVICE_MODEL','value':'Pixel 9'},{'name':'DEVICE_TYPE','value':'ANDROID'},{'name':'OS_VERSION','value':'16'}")),
                GSuiteItem("token", GSuiteEvent("authorize", "{'name':'app_name','value':'Mail Client'},{'name':'client_type','value':'NATIVE_DESKTOP'},{'name':'scope','multiValue':['mail','calendar']}")),
                GSuiteItem("groups", GSuiteEvent("add_user", "{'name':'group_email','value':'staff@example.com'},{'name':'user_email','value':'bob@example.com'}")),
                GSuiteItem("rules", GSuiteEvent("rule_match", "{'name':'resource_title','value':'Q1 report'},{'name':'resource_type','value':'DOCUMENT'},{'name':'rule_name','value':'No export'}")),
                GSuiteItem("chat", GSuiteEvent("message_posted", "{'name':'room_name','value':'Finance room'},{'name':'conversation_type','value':'SPACE'},{'name':'message_id','value':'m1'}")),
                GSuiteItem("calendar", GSuiteEvent("create_event", "{'name':'event_title','value':'Budget review'},{'name':'calendar_id','value':'alice@example.com'}")),
                GSuiteItem("admin", GSuiteEvent("CREATE_USER", "{'name':'USER_EMAIL','value':'bob@example.com'}") + "," + GSuiteEvent("CHANGE_SETTING", "{'name':'SETTING_NAME','value':'SESSION_LENGTH'},{'name':'NEW_VALUE','value':'8'}")),
                GSuiteItem("meet", GSuiteEvent("call_ended", "{'name':'meeting_code','value':'abc'}"), "").Replace(".000Z", ".123456789Z"),
                GSuiteItem("gplus", GSuiteEvent("create_post", "{'name':'post_title','value':'Hello'}")),
                GSuiteItem("drive", GSuiteEvent("view", "{'name':'primary_event','boolValue':false},{'name':'doc_title','value':'Hidden'}"))
            };

            List<AuditEvent> events = new GSuiteParser("Finance").ParseEvents(WriteLog("GSuite", "{'items':[" + string.Join(",", items) + "]}")).ToList();

            // Thirteen items give twelve events: admin yields two, while gplus and the second
            // drive item, with primary_event false, yield none. The login object is the actor's
            // email, the admin events name USER_EMAIL when present and else SETTING_NAME, and meet
            // is expected to show its application name.
            Assert.Equal(new[] { "Budget", "alice@example.com", "Payroll", "Pixel 9", "Mail Client", "staff@example.com", "Q1 report", "Finance room", "Budget review", "bob@example.com", "SESSION_LENGTH", "meet" },
                events.Select(e => e.ObjectName));
            // login and saml name no type parameter, so their ObjectType is the event type
            // "login_success_type".
            Assert.Equal(new[] { "spreadsheet", "login_success_type", "login_success_type", "ANDROID", "NATIVE_DESKTOP" }, events.Take(5).Select(e => e.ObjectType));
            Assert.Equal(new[] { "private", "google_password", "idp", "16" }, events.Take(4).Select(e => e.What));
            // Token scope is read from multiValue, so What is expected to be text that contains
            // the array's quoted "calendar" entry.
            Assert.Contains("\"calendar\"", events[4].What);
            AuditEvent first = events[0];
            Assert.Equal(("GSuite", "edit", "alice@example.com", "203.0.113.5", "", "Finance"), (first.ServerName, first.Operation, first.Who, first.Where, first.Severity, first.Component));
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc).ToLocalTime(), first.When);
            // The meet item has no ipAddress, so Where is expected to be "N/A".
            Assert.Equal(("N/A", "call_ended", "Finance"), (events[11].Where, events[11].Operation, events[11].Component));
            // The .123456789 fraction is 1234567.89 ticks of 100 ns, which the expected value
            // rounds to 1234568.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc).AddTicks(1234568).ToLocalTime(), events[11].When);
        }

        //----------------------------------------
        [Fact]
        public void FilterInMetaDataDropsMatchingEvents()
        {
            string log = WriteLog("AwsS3", S3Log);
            // log is root/a/b/log.json, so the parent of b's parent is root, where WriteLog copied
            // MetaData.xml.
            string metaPath = Path.Combine(Directory.GetParent(log).Parent.Parent.FullName, "MetaData.xml");
            XDocument metaData = XDocument.Load(metaPath);
            // A Filter on Operation equal to GetObject is appended and saved before the parser is
            // built and run.
            metaData.Root.Add(new XElement("Filter", new XAttribute("Field", "Operation"), new XAttribute("Value", "GetObject")));
            metaData.Save(metaPath);

            IEnumerable<AuditEvent> events = new AwsS3Parser("Finance").ParseEvents(log);

            // Both GetObject records are dropped from the five S3 events, leaving three in their
            // original order.
            Assert.Equal(new[] { "PutObject", "GetBucketAcl", "ListBuckets" }, events.Select(e => e.Operation));
        }

        //----------------------------------------
        [Fact]
        public void MissingMetaDataThrowsTheParsersException()
        {
            IParser[] parsers = { new AwsS3Parser("Finance"), new DropBoxParser("Finance"), new GSuiteParser("Finance") };
            foreach (IParser parser in parsers)
            {
                // With null no MetaData.xml is copied, and each parser gets its own fresh tree.
                string log = WriteLog(null, "{}");
                SysazoCustomException e = Assert.Throws<SysazoCustomException>(() => parser.ParseEvents(log));
                // Each parser is expected to wrap the missing-file error in SysazoCustomException
                // rather than let FileNotFoundException escape.
                Assert.IsType<FileNotFoundException>(e.InnerException);
            }
        }
    }
}
