/*
 * Holds one print job's index and its three status texts.
 */
namespace CalvoLin.Micros3700
{
	public class MicrosPrintStatus
	{
		public int PrintIndex { get; set; }
		public string ConvertedStatus { get; set; }
		public string StatusMessage { get; set; }
		public string SystemStatusMessage { get; set; }
	}
}
