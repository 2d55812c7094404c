// Stand-ins for the POS servers (plain stand-ins that let the project's code run): the MICROS 3700
// RES POS API, the MICROS Simphony EGateway, the SpeedLine external source port and a POSitouch
// folder watcher. Each numbers the checks it gets, records every request under the data folder and
// answers from that state.
//   mono PosHosts.exe --data DIR [--db micros.db] [--seed micros-seed.sql] [--simphony-config FILE]
//     [--speedline-port N --cert PFX --speedline-data speedline-data.xml]
//     [--positouch-orders DIR --positouch-confirm DIR]
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PosHosts
{
    static class Program
    {
        internal static string Data;
        private static int requestNumber;

        static void Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                options[args[i].TrimStart('-')] = args[i + 1];
            string value;
            Data = options["data"];
            Directory.CreateDirectory(Data);

            if (options.TryGetValue("db", out value))
                new ResHost(value, options.ContainsKey("seed") ? options["seed"] : null).Start();
            if (options.TryGetValue("simphony-config", out value))
                new SimphonyHost(value).Start();
            if (options.TryGetValue("speedline-port", out value))
                new SpeedLineHost(int.Parse(value), options["cert"], options["speedline-data"]).Start();
            if (options.TryGetValue("positouch-orders", out value))
                new PositouchHost(value, options["positouch-confirm"]).Start();

            File.WriteAllText(Path.Combine(Data, "ready"), "");
            Console.WriteLine("PosHosts ready");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Writes one received request to host/NNN-name under the data folder.
        /// </summary>
        internal static void Record(string host, string name, string text)
        {
            var folder = Path.Combine(Data, host);
            Directory.CreateDirectory(folder);
            var n = Interlocked.Increment(ref requestNumber);
            File.WriteAllText(Path.Combine(folder, n.ToString("D4") + "-" + name), text);
        }
    }
}
