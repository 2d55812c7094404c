// Stand-in for the order printing library (Ordering.Printing), a device driver that cannot be had
// here: it renders the order as plain text and writes Copies copies, each framed by
// PrintStartCommands and PrintEndCommands, to the file or device named by SerialDevice, else
// PrinterName (appending, so several tickets can be read back in order).
using System;
using System.IO;
using System.Linq;
using System.Text;
using CalvoLin.Core;

namespace Ordering.Printing
{
    public class OrderPrinter
    {
        public string PrinterName { get; set; }
        public string SerialDevice { get; set; }
        public int Copies { get; set; }
        public int FontSize { get; set; }
        public bool SinglePrintJob { get; set; }
        public bool IsTextOnly { get; set; }
        public string PrintStartCommands { get; set; }
        public string PrintEndCommands { get; set; }

        public void SetThickness(double left, double top, double right, double bottom)
        {
        }

        public void Print(Order order)
        {
            var target = !string.IsNullOrWhiteSpace(SerialDevice) ? SerialDevice : PrinterName;
            var ticket = new StringBuilder();
            for (int copy = 0; copy < Math.Max(1, Copies); copy++)
                ticket.Append(PrintStartCommands).Append(Render(order)).Append(PrintEndCommands);
            File.AppendAllText(target, ticket.ToString());
        }

        private static string Render(Order order)
        {
            var text = new StringBuilder();
            text.AppendLine("Order " + order.Id + " (" + order.DisplayType + ")");
            text.AppendLine(order.CustomerName + " " + order.CustomerPhone);
            if (order.IsDelivery)
                text.AppendLine(order.CustomerAddress);
            foreach (var item in order.Items ?? Enumerable.Empty<OrderItem>())
            {
                text.AppendLine(item.Quantity + " x " + item.DisplayName + "  " + item.TotalPrice.ToString("F2"));
                foreach (var option in item.Options)
                    text.AppendLine("    " + option.OptionName);
                if (item.NoteDisplay != null)
                    text.AppendLine("    Note: " + item.NoteDisplay);
            }
            text.AppendLine("Total: " + order.Total.ToString("F2"));
            return text.ToString();
        }
    }
}
