/*
 * Plain data for one menu entry: active flag, position id, name, prices and option groups.
 */
using System.Collections.Generic;

namespace CalvoLin.Core
{
	public class MenuItem
	{
		public bool active { get; set; }
		public string pos_id { get; set; }
		public string name { get; set; }
		public List<ItemPrice> prices { get; set; }
		public List<OptionGroup> option_groups { get; set; }

		/// <summary>
		/// The item's text form is its name alone.
		/// </summary>
		public override string ToString()
		{
			return name;
		}
	}
}
