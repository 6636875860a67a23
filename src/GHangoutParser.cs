namespace DataParser
{
    /// <summary>
    /// Turns the events of a GSuite chat item into audit events.
    /// </summary>
    public class GHangoutParser : GSuiteAppParser
    {
        //----------------------------------------
        public GHangoutParser(GSuiteParser parser) : base(parser, "room_name", "conversation_type", "message_id")
        {
        }
    }
}
