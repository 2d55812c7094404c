/*
 * Pairs a condiment group id with a selection id, plus min, max and a UseMinMax flag.
 */
namespace CalvoLin.Micros3700
{
	internal class CondimentSelectionGroup
	{
		public int GroupId { get; set; }
		public int SelectionId { get; set; }
		public int Min { get; set; }
		public int Max { get; set; }
		public bool UseMinMax { get; set; }
	}
}
