namespace DataParser
{
    /// <summary>
    /// Turns the events of a GSuite calendar item into audit events.
    /// </summary>
    public class GCalendarParser : GSuiteAppParser
    {
        //----------------------------------------
        public GCalendarParser(GSuiteParser parser) : base(parser, "event_title", null, "calendar_id")
        {
        }
    }
}
