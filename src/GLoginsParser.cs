using Newtonsoft.Json.Linq;

namespace DataParser
{
    /// <summary>
    /// Turns the events of a GSuite login item into audit events; the object is the actor.
    /// </summary>
    public class GLoginsParser : GSuiteAppParser
    {
        //----------------------------------------
        public GLoginsParser(GSuiteParser parser) : base(parser, null, null, "login_type")
        {
        }

        //----------------------------------------
        protected override string GetObjectName(JToken item, JToken evt)
        {
            return (string)gSuiteParser.GetFieldWho(item);
        }
    }
}
