/*
 * Provides the two process fixtures that the orderhub collection shares. OrderHub launches the
 * Python back-end stub on a fixed port with a fresh temp data folder. PosHostsRunner lays out
 * files with a shell script, then launches the POS host program under Mono. Both constructors poll
 * up to 30 seconds for a ready file in their data folder and fail an assertion if it never
 * appears; Dispose kills the process. Tests send input over HTTP through Post and see results only
 * as files under Data, read with Read, Files and the polling helper WaitFor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

namespace CalvoLin.Tests
{
    /// <summary>
    /// Starts the back-end stand-in (stubs/orderhub) on the port App.config's UrlBase names, with a
    /// fresh data folder, for every test that talks to the back end.
    /// </summary>
    public class OrderHub : IDisposable
    {
        /// <summary>
        /// Post builds request URLs from this, so it has to agree with the --port value given to
        /// orderhub.py.
        /// </summary>
        public const string Url = "http://127.0.0.1:5071/";
        /// <summary>
        /// Computed once, when OrderHub is first used.
        /// </summary>
        public static readonly string Root = FindRoot();
        public readonly string Data = Path.Combine(Path.GetTempPath(), "orderhub-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;

        public OrderHub()
        {
            // Paths are quoted so that folders with spaces stay one argument each.
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Root, "stubs", "orderhub", "orderhub.py") + "\" --port 5071 --data \"" + Data + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            });
            var log = Path.Combine(Path.GetTempPath(), Path.GetFileName(Data) + ".log");
            // Stderr lines are appended to a log file named after the data folder. The lock keeps
            // handler calls from interleaving their writes.
            process.ErrorDataReceived += (s, e) => { lock (process) File.AppendAllText(log, e.Data + "\n"); };
            // Stdout is read and discarded so the child process never blocks on a full pipe.
            process.OutputDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            // 300 tries at 100 ms each give the process up to 30 seconds.
            for (int i = 0; i < 300 && !File.Exists(Path.Combine(Data, "ready")); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(Path.Combine(Data, "ready")), "the back-end stand-in did not start");
        }

        public string Post(string path, string json)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // UploadString sends a POST and returns the response body; a non-success status
                // throws WebException.
                return client.UploadString(Url + path, json);
            }
        }

        public string Read(params string[] path)
        {
            var file = Path.Combine(Data, Path.Combine(path));
            // Returns null instead of throwing while the file doesn't exist yet, which is the "not
            // yet" value that WaitFor polls on.
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        public string[] Files(params string[] path)
        {
            var folder = Path.Combine(Data, Path.Combine(path));
            // Searches subfolders too, and returns an empty array when the folder doesn't exist
            // yet, so a count taken before any upload starts at 0.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : new string[0];
        }

        /// <summary>
        /// An order of one Soup (pos 105), as the back end queues it; a test order when test is set.
        /// </summary>
        public static string NewOrder(string id, bool test = false)
        {
            // For example, NewOrder("2201", true) gives id 2201, customer "Test 2201", a subtotal
            // of 5, a total of 5.4 and "test": true.
            return "{\"id\": \"" + id + "\", \"type\": \"takeout\", \"customer_name\": \"Test " + id + "\", \"subtotal\": 5, \"total_amount\": 5.4, \"due_timestamp\": 0, \"test\": " + (test ? "true" : "false") +
                ", \"items\": [{\"name\": \"Soup\", \"quantity\": 1, \"pos\": \"105\", \"price\": 5, \"total_price\": 5, \"options\": []}]}";
        }

        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string FindRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the assembly folder. TrimEnd removes a trailing separator so
            // GetDirectoryName returns the parent: "/a/b/bin/" becomes "/a/b/bin", then "/a/b".
            while (!File.Exists(Path.Combine(dir, "CalvoLin.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public static T WaitFor<T>(Func<T> read, int seconds = 30) where T : class
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            T value;
            // read runs at least once, even with a zero timeout. On timeout the last result, null,
            // is returned, so callers assert NotNull.
            while ((value = read()) == null && DateTime.Now < deadline)
                Thread.Sleep(200);
            return value;
        }

        public void Dispose()
        {
            // Kill throws if the process has already exited; that is ignored so disposal still
            // completes.
            try { process.Kill(); } catch (Exception) { }
        }
    }

    /// <summary>
    /// Starts the POS stand-ins (stubs/PosHosts) with a fresh MICROS database, a client certificate
    /// for SpeedLine in the folder the SpeedLine code reads, and connectionstring.txt next to the
    /// test assembly, as the service's start lays them next to the service.
    /// </summary>
    public class PosHostsRunner : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "poshosts-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;

        public PosHostsRunner()
        {
            // Created before the script, which receives it as the folder to lay files in.
            Directory.CreateDirectory(Data);
            // The service points the working folder at its own, where the SpeedLine key folder lies.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var root = OrderHub.Root;
            // After the line above, the assembly folder and the working folder passed to the
            // script are the same path.
            Run("bash", "\"" + Path.Combine(root, "stubs", "PosHosts", "lay-files.sh") + "\" \"" + Data + "\" \"" + AppDomain.CurrentDomain.BaseDirectory + "\" \"" + Environment.CurrentDirectory + "\"");
            var exe = Path.Combine(root, "stubs", "PosHosts", "bin", "Debug", "net48", "PosHosts.exe");
            // Stdout isn't redirected, so the host's output goes to the test runner's console.
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --data \"" + Data + "\" --db \"" + Path.Combine(Data, "micros.db") + "\" --seed \"" + Path.Combine(root, "stubs", "SQLAnywhere", "micros-seed.sql") +
                "\" --simphony-config \"" + Path.Combine(root, "stubs", "PosHosts", "simphony-config.xml") + "\" --speedline-port 12480 --cert \"" + Path.Combine(Data, "External Source Certificate.pfx") + "\" --speedline-data \"" + Path.Combine(root, "stubs", "PosHosts", "speedline-data.xml") +
                "\" --positouch-orders \"" + Path.Combine(Data, "orders") + "\" --positouch-confirm \"" + Path.Combine(Data, "confirm") + "\"") { UseShellExecute = false });
            for (int i = 0; i < 300 && !File.Exists(Path.Combine(Data, "ready")); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(Path.Combine(Data, "ready")), "the POS stand-ins did not start");
        }

        private static void Run(string file, string arguments)
        {
            // Waits for the script so its files exist before the host process starts.
            using (var p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false }))
                p.WaitForExit();
        }

        public void Dispose()
        {
            try { process.Kill(); } catch (Exception) { }
        }
    }

    /// <summary>
    /// Binds the name used by [Collection("orderhub")] to both fixtures. xUnit creates each fixture
    /// once for the collection and disposes it after the collection's last test.
    /// </summary>
    [CollectionDefinition("orderhub")]
    public class OrderHubCollection : ICollectionFixture<OrderHub>, ICollectionFixture<PosHostsRunner>
    {
    }
}
