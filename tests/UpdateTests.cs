using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The launcher's update from the CDN and the launcher updater: start.dll run as a child process from a copy of
    /// the host folder of its own (so downloads don't mix), against the CDN stand-in (stubs/cdn) served by python3's
    /// http.server on a free 127.0.0.1 port.
    /// </summary>
    public class UpdateTests
    {
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The host folder as a fresh install has it: the built host with the data it ships (the launcher's and the
        /// updater's lists at version 1), without a local list of the game's files. The launcher's config asks the
        /// channel reply from the given address.
        /// </summary>
        static TempFolder CopyHost(string configUrl)
        {
            TempFolder host = StartProcess.CopyBuiltHost();
            File.Delete(Path.Combine(host.m_Path, "BundleDB", "files.ini"));
            File.WriteAllText(Path.Combine(host.m_Path, "Game_Data", "StreamingAssets", "LauncherConfig.json"),
                "{ \"CDN_URL\": \"" + configUrl + "\", \"CDN_IP\": \"" + configUrl + "\" }");
            return host;
        }

        /// <summary>The CDN stand-in: a copy of stubs/cdn whose channel reply names this server's port.</summary>
        sealed class Cdn : IDisposable
        {
            readonly TempFolder m_Copy = new TempFolder();
            public readonly int m_Port = FreePort();
            readonly Process m_Server;

            public Cdn(Action<string> change = null)
            {
                m_Copy.CopyIn(Path.Combine(StartProcess.RepositoryRoot(), "stubs", "cdn"));
                string reply = Path.Combine(Folder, "launcher.json");
                File.WriteAllText(reply, File.ReadAllText(reply).Replace("127.0.0.1:8000", "127.0.0.1:" + m_Port));
                change?.Invoke(Folder);
                var info = new ProcessStartInfo("python3", "-m http.server --bind 127.0.0.1 " + m_Port + " --directory \"" + Folder + "\"")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                };
                m_Server = Process.Start(info);
                m_Server.OutputDataReceived += delegate { };
                m_Server.ErrorDataReceived += delegate { };
                m_Server.BeginOutputReadLine();
                m_Server.BeginErrorReadLine();
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        using (var client = new TcpClient())
                        {
                            client.Connect(IPAddress.Loopback, m_Port);
                            return;
                        }
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
                throw new InvalidOperationException("the CDN stand-in did not start on port " + m_Port);
            }

            public string Folder { get { return m_Copy.m_Path; } }
            public string Url { get { return "http://127.0.0.1:" + m_Port + "/"; } }

            public void Dispose()
            {
                m_Server.Kill(true);
                m_Server.WaitForExit();
                m_Server.Dispose();
                m_Copy.Dispose();
            }
        }

        static string[] RunStart(string host, string arguments, params string[] commands)
        {
            return StartProcess.Run(host, arguments, 120000, commands);
        }

        /// <summary>A local files.ini, as FlushConfig writes it.</summary>
        static JsonElement ReadList(string path)
        {
            return JsonDocument.Parse(File.ReadAllText(path)).RootElement;
        }

        [Fact]
        public void UpdateDownloadsTheTwoChangedFilesChecksAndSavesThemBeforeTheGameLoads()
        {
            using (var cdn = new Cdn())
            {
                using (TempFolder copy = CopyHost(cdn.Url + "launcher.json?channel="))
                {
                    string host = copy.m_Path;
                    string[] lines = RunStart(host, "", "frames 210", "quit");

                    Assert.Contains("====== GetUrlContent url=" + cdn.Url + "launcher.json?channel=&plat=2&ver=192", lines);
                    // The updater's and the launcher's lists are as new as the CDN's; only the game's is newer.
                    Assert.Contains("state: Idle -> CheckLauncherSelfVersion", lines);
                    Assert.Contains("state: Idle -> CheckGameVersion", lines);
                    Assert.DoesNotContain("state: Idle -> StartLauncherUpdate", lines);
                    Assert.Contains("m_TotalPatchCount=2 m_TotalBytes=207", lines);
                    int loaded = Array.IndexOf(lines, "Loaded File /patchnote.txt");
                    Assert.True(Array.IndexOf(lines, "Loaded File /notice.txt") >= 0 && loaded >= 0);
                    Assert.True(loaded < Array.IndexOf(lines, "state: LoadPatchOK -> ReflectionDll"));
                    Assert.Contains(lines, l => l.StartsWith("LLLLLLLLLLLLLoad DLL From Path"));

                    string bundles = Path.Combine(host, "BundleDB");
                    string served = Path.Combine(cdn.Folder, "AssetsBundles", "windows");
                    foreach (string name in new[] { "notice.txt", "patchnote.txt" })
                        Assert.Equal(File.ReadAllBytes(Path.Combine(served, name)), File.ReadAllBytes(Path.Combine(bundles, name)));
                    JsonElement list = ReadList(Path.Combine(bundles, "files.ini"));
                    Assert.Equal(2, list.GetProperty("VerNum").GetInt32());
                    Assert.Equal(2, list.GetProperty("Files").GetArrayLength());
                }
            }
        }

        [Fact]
        public void AFileWhoseMd5DoesNotMatchIsNotAccepted()
        {
            // The CDN serves patchnote.txt changed, while its list still gives the old file's MD5.
            using (var cdn = new Cdn(folder => File.AppendAllText(Path.Combine(folder, "AssetsBundles", "windows", "patchnote.txt"), "changed\n")))
            {
                using (TempFolder copy = CopyHost(cdn.Url + "launcher.json?channel="))
                {
                    string host = copy.m_Path;
                    string[] lines = RunStart(host, "", "frames 210", "quit");

                    Assert.Contains("Loaded File /notice.txt", lines);
                    Assert.Contains("[Error] File Sign Error : /patchnote.txt", lines);
                    Assert.DoesNotContain("Loaded File /patchnote.txt", lines);
                    // The launcher checks the game's version again instead of loading the game.
                    Assert.Contains("state: InLoading -> CheckGameVersion", lines);
                    Assert.DoesNotContain(lines, l => l.EndsWith("-> ReflectionDll"));

                    JsonElement list = ReadList(Path.Combine(host, "BundleDB", "files.ini"));
                    Assert.Equal(0, list.GetProperty("VerNum").GetInt32());
                    JsonElement entry = list.GetProperty("Files").EnumerateArray().Single(f => f.GetProperty("NM").GetString() == "patchnote.txt");
                    Assert.Equal(1, entry.GetProperty("ST").GetInt32());
                    Assert.Equal(string.Empty, entry.GetProperty("SI").GetString());
                }
            }
        }

        [Fact]
        public void AFileTheCdnDoesNotServeIsAskedForAgainOnlyAfterAPause()
        {
            // The CDN's list still names patchnote.txt, which it no longer serves.
            using (var cdn = new Cdn(folder => File.Delete(Path.Combine(folder, "AssetsBundles", "windows", "patchnote.txt"))))
            {
                using (TempFolder copy = CopyHost(cdn.Url + "launcher.json?channel="))
                {
                    string[] lines = RunStart(copy.m_Path, "", "frames 400", "quit");

                    Assert.Contains("[Error] Download /patchnote.txt Error:404 File not found", lines);
                    // The error's five seconds pass before the game's list is asked for again, once in these frames.
                    Assert.Equal(2, lines.Count(l => l == "====== Server files.ini url=" + cdn.Url + "AssetsBundles/windows/files.ini"));
                }
            }
        }

        [Fact]
        public void ACdnThatDoesNotAnswerIsRetriedAndSkippedAfterTheFifthFailure()
        {
            // The channel reply answers, but names a CDN where nothing listens (by name and by IP, told apart by path).
            int deadPort = FreePort();
            string dead = "http://127.0.0.1:" + deadPort + "/";
            using (var cdn = new Cdn(folder => File.WriteAllText(Path.Combine(folder, "launcher.json"),
                "{ \"cdn\": \"" + dead + "\", \"cdnIp\": \"" + dead + "ip/\", \"and\": \"" + dead + "and/\" }")))
            {
                using (TempFolder copy = CopyHost(cdn.Url + "launcher.json?channel="))
                {
                    string host = copy.m_Path;
                    // Three seconds before the first request, then five seconds after each failure.
                    string[] lines = RunStart(host, "", "frames 960", "quit");

                    string[] asked = lines.Where(l => l.StartsWith("====== Server files.ini url=")).ToArray();
                    string byName = "====== Server files.ini url=" + dead + "LauncherUpdate/windows/files.ini";
                    string byIp = "====== Server files.ini url=" + dead + "ip/LauncherUpdate/windows/files.ini";
                    Assert.Equal(new[] { byName, byIp, byName, byIp, byName }, asked);
                    Assert.Equal(5, lines.Count(l => l == "ResetAfterError state=LoadServerFilesIniError"));
                    Assert.Contains("state: LoadServerFilesIniError -> ReflectionDll", lines);
                    Assert.Contains(lines, l => l.StartsWith("LLLLLLLLLLLLLoad DLL From Path"));
                }
            }
        }

        [Fact]
        public void TheUpdaterUpdatesTheLauncherOverItsConfigAndReportsTheLauncherItCannotStart()
        {
            using (var cdn = new Cdn())
            {
                using (TempFolder copy = CopyHost(cdn.Url + "launcher.json?channel="))
                {
                    string host = copy.m_Path;
                    File.WriteAllText(Path.Combine(host, "LauncherUpdateConfig.json"), "{ \"CDN_URL\": \"" + cdn.Url + "\" }");
                    // The launcher's local list is older than the CDN's.
                    File.WriteAllText(Path.Combine(host, "files.ini"), "{\"Size\":0,\"VerNum\":0,\"Files\":[]}");

                    string[] lines = RunStart(host, "launcherupdate", "frames 90", "tree LoadingTips", "quit");

                    Assert.Contains("====== Server files.ini url=" + cdn.Url + "Launcher/windows/files.ini", lines);
                    Assert.Contains("Loaded File /Game_Data/StreamingAssets/LauncherConfig.json", lines);
                    Assert.Equal(File.ReadAllBytes(Path.Combine(cdn.Folder, "Launcher", "windows", "Game_Data", "StreamingAssets", "LauncherConfig.json")),
                        File.ReadAllBytes(Path.Combine(host, "Game_Data", "StreamingAssets", "LauncherConfig.json")));
                    Assert.Equal(1, ReadList(Path.Combine(host, "files.ini")).GetProperty("VerNum").GetInt32());
                    Assert.Contains("state: LoadPatchOK -> Finished", lines);
                    Assert.Contains("state: Finished -> Exit", lines);
                    // The launcher's program is not in this tree: its start fails and is logged, as Unity logs it.
                    string launcher = new Launcher.LauncherUpdateMain().m_LauncherExeName;
                    Assert.Contains(lines, l => l.StartsWith("[Exception] System.ComponentModel.Win32Exception") && l.Contains(launcher));
                    Assert.Contains("    TipStr \"启动 " + launcher + "\"", lines);
                }
            }
        }
    }
}
