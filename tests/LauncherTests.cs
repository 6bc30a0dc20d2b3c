using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program as it starts: the built start program run as a child process (the launcher reads
    /// Environment.GetCommandLineArgs, which a test cannot set in-process), driven by its standard input.
    /// </summary>
    public class LauncherTests
    {
        static string[] RunStart(string arguments, params string[] commands)
        {
            using (TempFolder host = StartProcess.CopyBuiltHost())
                return StartProcess.Run(host.m_Path, arguments, 60000, commands);
        }

        [Fact]
        public void SkipUpdateLoadsTheGameAssemblyFromItsBundle()
        {
            string[] lines = RunStart("-skipupdate", "frames 110", "tree", "quit");

            Assert.Contains("-skipupdate", lines);
            Assert.Contains("state: Idle -> ReflectionDll", lines);
            Assert.Contains(lines, l => l.StartsWith("LLLLLLLLLLLLLoad DLL From Path") && l.EndsWith("/BundleDB/gamedll"));
            // The build packs the game assembly into the gamedll bundle: the game's behaviour starts. (It hides the
            // launcher's version text once its tables have loaded.)
            Assert.Contains(" MMMMMMMMMAin Started", lines);
            // The launcher hides its loading UI before the load.
            Assert.DoesNotContain("launcherui", lines);
        }

        [Fact]
        public void AMissingGameBundleIsReportedAndNothingIsLoaded()
        {
            string[] lines;
            using (TempFolder host = StartProcess.CopyBuiltHost())
            {
                File.Delete(Path.Combine(host.m_Path, "BundleDB", "gamedll"));
                lines = StartProcess.Run(host.m_Path, "-skipupdate", 60000, "frames 110", "quit");
            }

            Assert.Contains(lines, l => l.StartsWith("[Error] Load gamedll Failed:"));
            Assert.DoesNotContain(" MMMMMMMMMAin Started", lines);
        }

        [Fact]
        public void CommandLineSwitchesSetWhatTheLauncherReads()
        {
            string[] plain = RunStart("", "frames 2", "quit");
            Assert.Contains("CHANNEL_ID=", plain);
            Assert.DoesNotContain("-skipupdate", plain);

            string[] others = RunStart("-skiplauncherupdate -cdnurl http://127.0.0.1:8000/ steam", "frames 2", "tree", "quit");
            Assert.Contains("-skiplauncherupdate", others);
            Assert.Contains("-cdnurl http://127.0.0.1:8000/", others);
            Assert.Contains("CHANNEL_ID=steam", others);
            // The steam channel makes the launcher create its Steam adaptor's object.
            Assert.Contains("Channel", others);
        }
    }
}
