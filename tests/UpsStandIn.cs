using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AlviTix;
using Xunit;

namespace AlviTix.Tests
{
    // Runs the UPS stand-in (stubs/ups-agent) on its own state file for the tests of the "Ups" collection.
    public class UpsStandIn : IDisposable
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        public readonly string Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly Process agent;

        public UpsStandIn()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("SHUTDOWN_LOG", Path.Combine(Dir, "shutdown.log"));
            SetState("");
            agent = Process.Start(new ProcessStartInfo("node", "--openssl-legacy-provider stubs/ups-agent/agent.js " + Path.Combine(Dir, "state.json")) { UseShellExecute = false, WorkingDirectory = Root });
            Thread.Sleep(1000);
        }

        // Writes the stand-in's state file: stubs/ups-agent/state.json with the given JSON members over it.
        public void SetState(string members)
        {
            string state = File.ReadAllText(Path.Combine(Root, "stubs/ups-agent/state.json")).TrimEnd().TrimEnd('}');
            File.WriteAllText(Path.Combine(Dir, "state.json"), state + members + "}");
            Thread.Sleep(400);
        }

        // A new settings file made from stubs/AlviTix.xml, which points the service at the stand-in.
        public string NewSettingsFile()
        {
            string settingsFile = Path.Combine(Dir, Guid.NewGuid() + ".xml");
            File.Copy(Path.Combine(Root, "stubs/AlviTix.xml"), settingsFile);
            return settingsFile;
        }

        public string ShutdownLog()
        {
            string log = Path.Combine(Dir, "shutdown.log");
            for (int i = 0; i < 20 && !File.Exists(log); i++) Thread.Sleep(100);
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        public void Dispose()
        {
            agent.Kill();
            Directory.Delete(Dir, true);
        }
    }

    [CollectionDefinition("Ups")]
    public class UpsCollection : ICollectionFixture<UpsStandIn>
    {
    }
}
