/*
 * Starts one node agent for the "Ups" collection on a state.json in a fresh temp directory. It
 * offers helpers to rewrite that state, copy settings files and read the shutdown log.
 * SHUTDOWN_LOG and a PATH with Root's stubs first are set on the test process, so the agent and
 * any command the service starts inherit them. Dispose kills the agent and deletes the directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace AlviTix.Tests
{
    // Runs the UPS stand-in (stubs/ups-agent) on a state file of its own for the tests.
    public class UpsStandIn : IDisposable
    {
        /// <summary>
        /// Root climbs four levels from the test binary directory to the folder that holds stubs.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../"));
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "/";
        readonly Process agent;

        public UpsStandIn()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("SHUTDOWN_LOG", dir + "shutdown.log");
            // ':' is the PATH separator on Unix-like systems.
            Environment.SetEnvironmentVariable("PATH", Root + "stubs:" + Environment.GetEnvironmentVariable("PATH"));
            // The state file is written first because its path is passed to the agent on the
            // command line.
            SetState("");
            agent = Process.Start(new ProcessStartInfo("node", "--openssl-legacy-provider " + Root + "stubs/ups-agent/agent.js " + dir + "state.json") { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading one stdout line blocks until the agent prints something, so the constructor
            // returns only after it has started.
            agent.StandardOutput.ReadLine();
        }

        // stubs/ups-agent/state.json with the given JSON members over it
        public void SetState(string members)
        {
            // Strips trailing whitespace and the closing brace, then appends the members: {"a":1}
            // with ,"b":2 becomes {"a":1,"b":2}. The 500 ms sleep gives the agent time to see the
            // new file.
            File.WriteAllText(dir + "state.json", File.ReadAllText(Root + "stubs/ups-agent/state.json").TrimEnd().TrimEnd('}') + members + "}");
            Thread.Sleep(500);
        }

        // A copy of stubs/AlviTix.xml, which points the service at the stand-in
        public string NewSettingsFile()
        {
            string settingsFile = dir + Guid.NewGuid() + ".xml";
            File.Copy(Root + "stubs/AlviTix.xml", settingsFile);
            return settingsFile;
        }

        public string ShutdownLog()
        {
            // Waits up to 20 × 100 ms = 2 s for the log; if it is still missing, ReadAllText
            // throws FileNotFoundException.
            for (int i = 0; i < 20 && !File.Exists(dir + "shutdown.log"); i++) Thread.Sleep(100);
            return File.ReadAllText(dir + "shutdown.log");
        }

        public void Dispose()
        {
            agent.Kill();
            Directory.Delete(dir, true);
        }
    }

    [CollectionDefinition("Ups")]
    public class UpsCollection : ICollectionFixture<UpsStandIn>
    {
    }
}
