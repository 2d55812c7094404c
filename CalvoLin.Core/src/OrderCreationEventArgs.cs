/*
 * Event arguments carrying a single text message, set when constructed.
 */
using System;

namespace CalvoLin.Core {
	public class OrderCreationEventArgs : EventArgs {
		public string Message { get; set; }

		public OrderCreationEventArgs(string message) {
			this.Message = message;
		}
	}
}
