using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;

namespace Tests
{
    /// <summary>A folder of the test's own under the temp folder, deleted when the test ends.</summary>
    sealed class TempFolder : IDisposable
    {
        public readonly string m_Path = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(m_Path);
        }

        /// <summary>Copies the files and subfolders of a folder into this one, or into its subfolder of the given name.</summary>
        public void CopyIn(string from, string name = "")
        {
            string to = Path.Combine(m_Path, name);
            Directory.CreateDirectory(to);
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(to + dir.Substring(from.Length));
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, to + file.Substring(from.Length), true);
        }

        public void Dispose()
        {
            Directory.Delete(m_Path, true);
        }
    }

    /// <summary>
    /// The program in-process: the stand-in's frame loop, its frames run without waiting, over a host folder of the
    /// test's own that holds copies of folders the build put beside this test (build/Bundles.targets: the bundles of
    /// the game's and the tools' data and the game assembly; the tools' data of 002), so that files saved by other
    /// runs play no part. As the host does, the game assembly, loaded from its bundle's bytes, finds its own
    /// references beside it.
    /// </summary>
    public sealed class EngineHost : IDisposable
    {
        public static readonly string s_BuildFolder = AppContext.BaseDirectory.TrimEnd('/', '\\');

        readonly TempFolder m_Folder = new TempFolder();
        readonly string m_SavedHostFolder = Engine.HostFolder;
        readonly bool m_SavedRealTime = Engine.RealTime;

        public EngineHost(params string[] buildFolders)
        {
            foreach (string folder in buildFolders)
                m_Folder.CopyIn(Path.Combine(s_BuildFolder, folder), folder);
            AssemblyLoadContext.Default.Resolving += ResolveBesideBuild;
            Restart();
        }

        public string Folder
        {
            get { return m_Folder.m_Path; }
        }

        /// <summary>Runs frames until the condition holds (true) or maxFrames have passed or the program has quit (false).</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !Engine.QuitRequested; i++)
            {
                if (condition())
                    return true;
                Engine.Step();
            }
            return condition();
        }

        /// <summary>An empty scene and the clock at 0 over the same host folder, as a new start of the program finds them.</summary>
        public void Restart()
        {
            Engine.Reset();
            Engine.RealTime = false;
            Engine.HostFolder = m_Folder.m_Path;
        }

        public void Dispose()
        {
            AssemblyLoadContext.Default.Resolving -= ResolveBesideBuild;
            Engine.Reset();
            Engine.RealTime = m_SavedRealTime;
            Engine.HostFolder = m_SavedHostFolder;
            m_Folder.Dispose();
        }

        static Assembly ResolveBesideBuild(AssemblyLoadContext context, AssemblyName name)
        {
            string path = Path.Combine(s_BuildFolder, name.Name + ".dll");
            return File.Exists(path) ? context.LoadFromAssemblyPath(path) : null;
        }
    }
}
