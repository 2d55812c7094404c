namespace CalvoLin.Core
{
    /// <summary>
    /// One employee row. The id is the Obj column untrimmed, and the other fields are trimmed.
    /// </summary>
    public class PosUser
    {
        public string id { get; set; }
        public string username { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
    }
}
