namespace CalvoLin.Core
{
    /// <summary>
    /// One id and name pair from a POS lookup. The id stays text even when the column is numeric.
    /// </summary>
    public class PosNamedItem
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
