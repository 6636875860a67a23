namespace DataParser
{
    /// <summary>
    /// Turns the events of a GSuite saml item into audit events.
    /// </summary>
    public class GSAMLParser : GSuiteAppParser
    {
        //----------------------------------------
        public GSAMLParser(GSuiteParser parser) : base(parser, "application_name", null, "initiated_by")
        {
        }
    }
}
