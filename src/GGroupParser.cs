namespace DataParser
{
    /// <summary>
    /// Turns the events of a GSuite groups item into audit events.
    /// </summary>
    public class GGroupParser : GSuiteAppParser
    {
        //----------------------------------------
        public GGroupParser(GSuiteParser parser) : base(parser, "group_email", null, "user_email")
        {
        }
    }
}
