using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program as it starts: the built start program run as a child process (the launcher reads
    /// Environment.GetCommandLineArgs, which a test cannot set in-process), driven by its standard input.
    /// </summary>
    public class LauncherTests
    {
        /// <summary>start.dll beside this build: tests/bin/CONFIGURATION/FRAMEWORK → start/bin/CONFIGURATION/FRAMEWORK.</summary>
        static string StartDll()
        {
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\'));
            string root = output.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(root, "start", "bin", output.Parent.Name, output.Name, "start.dll");
        }

        /// <summary>Runs start with the arguments and the commands; returns its output lines.</summary>
        static string[] RunStart(string arguments, params string[] commands)
        {
            var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet",
                "\"" + StartDll() + "\" " + arguments)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            using (Process process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                foreach (string command in commands)
                    process.StandardInput.WriteLine(command);
                process.StandardInput.Close();
                if (!process.WaitForExit(60000))
                    process.Kill();
                return (output.Result + error.Result).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            }
        }

        [Fact]
        public void SkipUpdateLoadsTheGameAssemblyFromItsBundle()
        {
            string[] lines = RunStart("-skipupdate", "frames 110", "tree", "quit");

            Assert.Contains("state: Idle -> ReflectionDll", lines);
            Assert.Contains(lines, l => l.StartsWith("LLLLLLLLLLLLLoad DLL From Path") && l.EndsWith("/BundleDB/gamedll"));
            // The build packs the game assembly into the gamedll bundle: the game's behaviour starts. (It hides the
            // launcher's version text once its tables have loaded.)
            Assert.Contains(" MMMMMMMMMAin Started", lines);
            // The launcher hides its loading UI before the load.
            Assert.DoesNotContain("launcherui", lines);
        }

        [Fact]
        public void CommandLineSwitchesSetWhatTheLauncherReads()
        {
            string[] plain = RunStart("", "frames 2", "quit");
            Assert.Contains("CHANNEL_ID=", plain);
            Assert.DoesNotContain("-skipupdate", plain);

            string[] skip = RunStart("-skipupdate", "frames 2", "quit");
            Assert.Contains("-skipupdate", skip);
            Assert.DoesNotContain("-skiplauncherupdate", skip);

            string[] others = RunStart("-skiplauncherupdate -cdnurl http://127.0.0.1:8000/ steam", "frames 2", "tree", "quit");
            Assert.Contains("-skiplauncherupdate", others);
            Assert.Contains("-cdnurl http://127.0.0.1:8000/", others);
            Assert.Contains("CHANNEL_ID=steam", others);
            // The steam channel makes the launcher create its Steam adaptor's object.
            Assert.Contains("Channel", others);
        }
    }
}
