/*
 * Runs the service as Program.Main would, through its own OnStart, a report and OnStop, on a
 * tas.ini written beside it and a device folder of the test's own for the stand-ins of stubs/.
 * The tas.ini beside the service is shared, so the tests run one at a time.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThinAgentService.Tests
{
    class Agent : SMCTAS
    {
        public static readonly string Stubs = findStubs(AppDomain.CurrentDomain.BaseDirectory);
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "tas-" + Guid.NewGuid());

        /// <summary>
        /// ini follows a [Path] section that points the logs at Dir and the tools at stubs/.
        /// </summary>
        public Agent(string ini = "")
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("TAS_DEVICES", Dir);
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Const.INI_NAME),
                "[Path]\nlogPath=" + Dir + "\nsmartPath=" + Tool("smartctl") + "\nrstcliPath=" + Stubs + "\nsas3Path=" + Stubs + "\n" + ini);
        }

        public static string Tool(string name)
        {
            return Path.Combine(Stubs, name + ".exe");
        }

        /// <summary>
        /// Keeps what the tool prints for these arguments, as the stand-ins read it.
        /// </summary>
        public Agent Device(string tool, string args, string output)
        {
            string path = Path.Combine(Dir, tool, Regex.Replace(args, "[ /]+", "_"));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, output);
            return this;
        }

        public string Run()
        {
            StartService();
            report();
            StopService();
            return Log;
        }

        public void StartService()
        {
            OnStart(null);
        }

        public void StopService()
        {
            OnStop();
        }

        public string Log
        {
            get { return read(Const.LOG_NAME); }
        }

        public string Err
        {
            get { return read(Const.ERR_LOG_NAME); }
        }

        string read(string name)
        {
            string path = Path.Combine(Dir, name);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        static string findStubs(string dir)
        {
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return Path.Combine(dir, "stubs");
        }
    }
}
