using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests
{
    /// <summary>
    /// The built start program run as a child process (the launcher reads Environment.GetCommandLineArgs, which a
    /// test cannot set in-process), driven by its standard input.
    /// </summary>
    static class StartProcess
    {
        /// <summary>The repository's root, four folders above this build's (tests/bin/CONFIGURATION/FRAMEWORK).</summary>
        public static string RepositoryRoot()
        {
            return new DirectoryInfo(EngineHost.s_BuildFolder).Parent.Parent.Parent.Parent.FullName;
        }

        /// <summary>
        /// A copy of start's build beside this one (start/bin/CONFIGURATION/FRAMEWORK) in a folder of the test's own, as
        /// a fresh install has it: the program saves into its host folder.
        /// </summary>
        public static TempFolder CopyBuiltHost()
        {
            var output = new DirectoryInfo(EngineHost.s_BuildFolder);
            var host = new TempFolder();
            host.CopyIn(Path.Combine(RepositoryRoot(), "start", "bin", output.Parent.Name, output.Name));
            return host;
        }

        /// <summary>Runs the host folder's start.dll with the arguments and the commands; returns its output lines.</summary>
        public static string[] Run(string hostFolder, string arguments, int timeoutMilliseconds, params string[] commands)
        {
            var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet",
                "\"" + Path.Combine(hostFolder, "start.dll") + "\" " + arguments)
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
                if (!process.WaitForExit(timeoutMilliseconds))
                    process.Kill();
                return (output.Result + error.Result).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            }
        }
    }
}
